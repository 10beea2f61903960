/*
 * Builds the meter verification history table for a connected device from stored verification
 * reports. When the device holds newer runs, it also copies those runs from the device's 20-slot
 * run log into the database. LoadCollection starts a background worker that runs
 * LoadMeterVerificationData. That method fetches reports through the shared
 * MeterVerificationContext, trims them to the latest baseline, classifies each run as pass, fail
 * or abort, appends rows to lstHistoryLog and then asks the view to refresh.
 * RetrievePreviousMVData repeats the same classification into historyLogMV for a page of rows
 * starting at a given report. The TimeZone and DaylightSettings properties are read by ProcessData
 * to shift each row's time, so they are set before any rows are built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using NLog;

using ProLink.Core;
using ProLink.Core.Client;

using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using SciChart.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Most methods split on the same test. A Gen5 device, or one whose identity type code is 75,
    /// 76 or 79, uses the device's time zone settings and Unix timestamps. Any other device uses
    /// stored report dates and a packed status word.
    /// </summary>
    class HistoryMeterStatusViewModel : BaseModel, IDisposable
    {
        #region Private Properties

        /// <summary>
        /// Optional. When null, a load builds rows but neither syncs device data nor refreshes a
        /// view.
        /// </summary>
        public HistoryMeterStatus View;
        public ClientNDDADevice Device;
        /// <summary>
        /// Shared by every database query here and passed by ref to _Sync. RetrievePreviousMVData
        /// replaces it with a new context, and later calls on this instance then use the new one.
        /// </summary>
        private MeterVerificationContext _dbContext;
        /// <summary>
        /// Selects run log slots on the device and exposes the run read from the selected slot;
        /// only SyncGen5HistoryData uses it.
        /// </summary>
        private readonly MVHistoryDataLog _Sync;

        /// <summary>
        /// Rows built by LoadMeterVerificationData; each load appends to this list and does not
        /// clear it first.
        /// </summary>
        private List<HistoryStatusTable> _lstHistoryLog;
        /// <summary>
        /// Rows for RetrievePreviousMVData; that method clears and refills this same instance on
        /// each call and returns it.
        /// </summary>
        private ObservableCollection<HistoryStatusTable> _historyLogMV;
        /// <summary>
        /// Supplies the core processor HART ID and sensor serial number that SyncDataAvailInDevice
        /// uses to find the highest run number already stored.
        /// </summary>
        private readonly MVDeviceData _DeviceInfo;
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// thread
        /// </summary>
        public BackgroundWorker MCHistoryStatus;

        private bool _IsSort;

        public bool IsSort
        {
            get { return _IsSort; }
            set { _IsSort = value; OnPropertyChanged("IsSort"); }
        }

        public List<HistoryStatusTable> sorted;

        #endregion

        #region Public Properties
        /// <summary>
        /// Device time zone offset in hours, read from TimeZoneUnits on the Gen5 path and reset to
        /// 0 at the start of LoadMeterVerificationData; ProcessData adds it to each row's time.
        /// </summary>
        public float TimeZone { get; set; }
        /// <summary>
        /// 1 when the device reports daylight saving time, otherwise 0; added as a whole hour after
        /// TimeZone.
        /// </summary>
        public int DaylightSettings { get; set; }
        /// <summary>
        /// Maps each abort message, with periods removed, to its correction message. Each load or
        /// retrieve rebuilds it empty, and abort codes 0 and 1 are never added.
        /// </summary>
        public Dictionary<string, string> HistoryAbortDictionary { get; set; }
        public IDeviceWidget _DeviceWidget { get; set; }
        /// <summary>
        /// The setter raises change notification, but adding rows to the list raises nothing, so
        /// the view only sees new rows after View.UpdateDataSource.
        /// </summary>
        public List<HistoryStatusTable> lstHistoryLog
        {
            get { return _lstHistoryLog; }
            set { _lstHistoryLog = value; OnPropertyChanged("lstHistoryLog"); }
        }
        /// <summary>
        /// Because this is an observable collection, the adds and the Clear in
        /// RetrievePreviousMVData notify bound views directly.
        /// </summary>
        public ObservableCollection<HistoryStatusTable> historyLogMV
        {
            get
            {
                return _historyLogMV;
            }
            set
            {
                _historyLogMV = value;
                OnPropertyChanged("historyLogMV");
            }
        }
        #endregion

        #region Ctor
        /// <summary>
        /// Builds the device data helper, an empty row list and collection, a new database context
        /// and the sync helper over that context. Loading starts at once only when a view is
        /// supplied; an instance without a view waits for an explicit call.
        /// </summary>
        public HistoryMeterStatusViewModel(ClientNDDADevice _Device, IDeviceWidget DeviceWidget, HistoryMeterStatus _MeterStatusView)
        {
            Device = _Device;
            View = _MeterStatusView;

            _DeviceInfo = new MVDeviceData(Device);
            _lstHistoryLog = new List<HistoryStatusTable>();
            _historyLogMV = new ObservableCollection<HistoryStatusTable>();
            _dbContext = new MeterVerificationContext();
            _Sync = new MVHistoryDataLog(_Device, ref _dbContext);

            if (DeviceWidget != null)
            {
                _DeviceWidget = DeviceWidget;
            }

            if (_MeterStatusView != null)
            {
                LoadCollection();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Starts a background load only when the device's IsStopSync flag is set; otherwise it
        /// does nothing. Each call creates a new worker and overwrites MCHistoryStatus, and the
        /// worker's completion handler disposes it through StopThread.
        /// </summary>
        public void LoadCollection()
        {
            if (Device.IsStopSync)
            {
                MCHistoryStatus = new BackgroundWorker { WorkerSupportsCancellation = true };
                MCHistoryStatus.DoWork += new DoWorkEventHandler(MCHistoryStatus_DoWork);
                MCHistoryStatus.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MCHistoryStatus_RunWorkerCompleted);
                MCHistoryStatus.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Releases the worker once the load ends, whether the work finished normally or threw.
        /// </summary>
        void MCHistoryStatus_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            StopThread();
        }

        /// <summary>
        /// Runs the whole load on the worker thread, including any device sync with its waits.
        /// </summary>
        void MCHistoryStatus_DoWork(object sender, DoWorkEventArgs e)
        {
            LoadMeterVerificationData();
        }

        /// <summary>
        /// Fetches reports, keeps those from the latest baseline onward with the newest ROWID
        /// first, and turns each report that has a run number into a row. The Gen5 path gives pass
        /// or fail only for a completed state and abort otherwise; the other path unpacks a status
        /// word. After the rows are built it checks the row count, syncs newer device runs if any
        /// exist and refreshes the view.
        /// </summary>
        public void LoadMeterVerificationData()
        {
            List<MVReport> _Reports = null;
            bool IsEncrypted = false;
            bool _IsCorrectedPublished = false;
            var AbortCodeCorr = string.Empty;
            // The abort map and the time offsets are reset here, so values from an earlier load or
            // device read do not carry into this load's rows.
            HistoryAbortDictionary = new Dictionary<string, string>();
            TimeZone = 0;
            DaylightSettings = 0;

            if (Device == null)
                return;

            var _MvDbData = new MVDeviceData(Device);

            StatusCode GetStatus;

            string NDDAFinalAssnNo = Device.ReadValue<string>("FinalAssemblyNumber");
            string CPFinalAssnNo = Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber");
            // Gen5 devices and type codes 75, 76 and 79 are looked up by core processor ID. These
            // devices need their time zone settings, which are read once here for all rows; other
            // devices use the plain report lookup.
            if (!Device.IsGen5Device && Device.Identity.DeviceTypeCode != 75 && Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79)
            {
                _Reports = _dbContext.GetReportCollection(_MvDbData.CPHartDeviceID,
                                                                             _MvDbData.SensorSerialNumber,
                                                                             Device.DeviceName, NDDAFinalAssnNo,
                                                                             CPFinalAssnNo, true);
            }
            else
            {

                TimeZone = Device.ReadValue<float>("TimeZoneUnits");
                DaylightSettings = Device.ReadValue<bool>("DayLightSavingsTime") ? 1 : 0;

                _Reports = _dbContext.GetReportCollectionCPID(_MvDbData.CPHartDeviceID,
                                                                             _MvDbData.SensorSerialNumber,
                                                                             Device.DeviceName, NDDAFinalAssnNo,
                                                                             CPFinalAssnNo, true);

            }
            // Max over nullable ints returns null when the list is empty or no report has a
            // baseline count; such a list goes through the no-baseline path and only its order
            // changes. Example: counts 1, 2 and 2 give 2, and only reports from the first report
            // with count 2 onward are kept.
            int? baselineCount = _Reports.Max(y => y.BaselineCount);

            var newReport12 = new List<MVReport>();
            List<MVReport> baseLineJoin = new List<MVReport>();

            if (baselineCount != null)
            {
                newReport12 = _Reports.Where(r => r.BaselineCount == baselineCount).ToList();
                baseLineJoin = ReportCollectionWithbaselineCnt(_Reports, newReport12);

            }
            else
            {
                baseLineJoin = ReportCollwithOutBaseLinCnt(_Reports);
            }

            // Rows are built newest first by ROWID. Both helper paths already return this order,
            // so the sort keeps it.
            _Reports = baseLineJoin.OrderByDescending(x => x.ROWID).ToList();

            if (_Reports != null && _Reports.Count > 0)
            {
                foreach (var eachReport in _Reports)
                {
                    GetStatus = StatusCode.Bad;
                    string bstrSMVResult = string.Empty;
                    // Reports without a run number produce no row.
                    if (eachReport.RunNumber != null)
                    {                        
                        string bstrMeterStatus = string.Empty;
                        string bstrResultText = string.Empty;
                        int _SMVResult;

                        var _MVRunDataList = _dbContext.GetMVDataList(eachReport);
                        int sourceType = eachReport.SourceType.Value;
                        // Starting time for the row. The non-Gen5 branch sets the same value
                        // again, and the Gen5 branch replaces it with the initiated time when one
                        // is stored.
                        DateTime dateTime = SciChart.Core.Extensions.IComparableExtensions.ToDateTime(eachReport.DateTime as IComparable);
                        GetDataItemValue<double>(_MVRunDataList, "FCFVDatalog_LPONormalizedData", out GetStatus);
                        GetDataItemValue<double>(_MVRunDataList, "FCFVDatalog_RPONormalizedData", out GetStatus);

                        // isMVStateRead must be taken right after this call, because every later
                        // GetDataItemValue call overwrites GetStatus. An absent MVState converts
                        // -1 to true, so MVState counts only together with a good status.
                        bool MVState = GetDataItemValue<bool>(_MVRunDataList, "MVState", out GetStatus);
                        bool isMVStateRead = StatusCode.IsGood(GetStatus);
                        int MVAbortCode = GetDataItemValue<int>(_MVRunDataList, "AbortCode", out GetStatus);
                        int MVStateAtAbort = GetDataItemValue<int>(_MVRunDataList, "StateAtAbort", out GetStatus);
                        // -1 is what GetDataItemValue returns for an absent item, so a run without
                        // StateAtAbort falls back to the AbortStatus item.
                        if (MVStateAtAbort == -1)
                        {
                            MVStateAtAbort = GetDataItemValue<int>(_MVRunDataList, "AbortStatus", out GetStatus);
                        }
                        string sFRF_MV_Output_State = GetDataItemValue<string>(_MVRunDataList, "FRF_MV_Output_State", out GetStatus);
                        var DeviceType = GetDataItemValue<int>(_MVRunDataList, "DeviceTypeCode", out GetStatus);
                        ushort _FRF_MV_Output_State = 0;
                        // An absent item arrives as the text "-1", which does not parse as an
                        // unsigned short. The output state then stays 0, and a failed run's reason
                        // becomes the Unknown text.
                        UInt16.TryParse(sFRF_MV_Output_State, out _FRF_MV_Output_State);

                        // Only SourceType 1 sets the row's IsReportExist flag; any other value
                        // clears it.
                        if (eachReport.SourceType == 1)
                        {
                            _IsCorrectedPublished = true;
                        }
                        else
                        {
                            _IsCorrectedPublished = false;
                        }

                        HistoryStatusTable DataModel;

                        // The stored run's DeviceTypeCode is tested for 75, while 76 and 79 are
                        // tested on the connected device. On this path the status word packs the
                        // abort code in bits 0 to 3, the state at abort in bits 4 to 6 and the
                        // fail flag in bit 7. Example: 0x25 gives code 5 and state 2, an abort;
                        // 0x83 gives code 3, state 0 and bit 7 set, a fail.
                        if (!Device.IsGen5Device && DeviceType != 75
                            && Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79)
                        {
                            dateTime = SciChart.Core.Extensions.IComparableExtensions.ToDateTime(eachReport.DateTime as IComparable);
                            // When the status item is absent, -1 yields code 15 and state 7, so
                            // the run shows as an abort.
                            int nStatus = GetDataItemValue<int>(_MVRunDataList, "FCFVDatalog_Status", out GetStatus);
                            MVAbortCode = nStatus & 0xF;
                            MVStateAtAbort = (nStatus >> 4) & 0x7;

                            if (MVStateAtAbort != 0)
                            {
                                bstrMeterStatus = Device.ResourceProvider.GetString("Abort");
                                _SMVResult = System.Convert.ToUInt16(SMVResult.Abort);
                            }
                            else
                            {
                                if ((nStatus & 0x80) == 0x80)
                                {
                                    bstrMeterStatus = Device.ResourceProvider.GetString("Fail");
                                    _SMVResult = System.Convert.ToUInt16(SMVResult.Fail);
                                }
                                else
                                {
                                    bstrMeterStatus = Device.ResourceProvider.GetString("Pass");
                                    _SMVResult = System.Convert.ToUInt16(SMVResult.Pass);
                                }

                            }
                            bstrResultText = bstrMeterStatus;
                        }
                        else
                        {
                            // The initiated time is stored as Unix seconds. Text that fails to
                            // parse leaves 0, which gives the Unix epoch.
                            var _InitDate = _dbContext.GetMVData(eachReport, "FCFVDatalog_TimeInitiated");
                            if (_InitDate != null)
                            {
                                long _Date;
                                long.TryParse(_InitDate.Value, out _Date);
                                dateTime = FromUnixTime(_Date);
                            }

                            // Pass or fail is decided only for abort code 0 with state 16, or for
                            // a type 75 device with code 0 and state 15; every other combination
                            // is an abort. When the stored report result is present, it takes
                            // precedence over MVState.
                            IsEncrypted = (Device.Identity.DeviceTypeCode == 75 && MVAbortCode == 0 && MVStateAtAbort == 15);
                            if ((MVAbortCode == 0 && MVStateAtAbort == 16) || IsEncrypted)
                            {
                                if (eachReport.Result != null)
                                {
                                    bstrMeterStatus = System.Convert.ToBoolean(eachReport.Result) ? Device.ResourceProvider.GetString("Pass") : Device.ResourceProvider.GetString("Fail");
                                    _SMVResult = System.Convert.ToBoolean(eachReport.Result) ? System.Convert.ToUInt16(SMVResult.Pass) : System.Convert.ToUInt16(SMVResult.Fail);
                                }
                                else
                                {
                                    bstrMeterStatus = isMVStateRead && System.Convert.ToBoolean(MVState) ? Device.ResourceProvider.GetString("Pass") : Device.ResourceProvider.GetString("Fail");
                                    _SMVResult = isMVStateRead && System.Convert.ToBoolean(MVState) ? System.Convert.ToUInt16(SMVResult.Pass) : System.Convert.ToUInt16(SMVResult.Fail);
                                }
                                bstrResultText = bstrMeterStatus;

                            }
                            else
                            {
                                bstrMeterStatus = Device.ResourceProvider.GetString("Abort");
                                bstrResultText = bstrMeterStatus;
                                _SMVResult = System.Convert.ToUInt16(SMVResult.Abort); 
                            }

                        }

                        // Turns the outcome into reason text and an image path, which is placed in
                        // bstrMeterStatus; the pass, fail or abort word stays in bstrResultText. A
                        // failed run's reason comes from the output state bits, and an abort's
                        // reason from the device's abort code enumeration.
                        switch (_SMVResult)
                        {
                            case (ushort)SMVResult.Pass:
                                bstrSMVResult = Device.ResourceProvider.GetString("SMVPassResult");
                                bstrMeterStatus = ProLinkPath.GetAbsoultePath("Images/ticks_new.png");
                                break;
                            case (ushort)SMVResult.Fail:
                                bstrSMVResult = CheckReason(_FRF_MV_Output_State);
                                bstrMeterStatus = ProLinkPath.GetAbsoultePath("Images/cancel_new.png");
                                break;
                            case (ushort)SMVResult.Abort:
                                bstrSMVResult = GetMeterVerificationStausString("AbortCodeMessage", MVAbortCode.ToString());
                                // Periods are stripped before the text is shown and before it
                                // serves as the dictionary key.
                                bstrSMVResult = bstrSMVResult.Replace(".", string.Empty);
                                AbortCodeCorr = GetMeterVerificationStausString("AbortCodeCorrectionMessage", MVAbortCode.ToString());

                                // Only the first correction for a given message is kept, and abort
                                // codes 0 and 1 never enter the map.
                                if (!HistoryAbortDictionary.ContainsKey(bstrSMVResult) && MVAbortCode != 0 && MVAbortCode != 1)
                                {
                                    HistoryAbortDictionary.Add(bstrSMVResult, AbortCodeCorr);
                                }
                                bstrMeterStatus = ProLinkPath.GetAbsoultePath("Images/exclamatory_new.png");
                                break;
                        }

                        int runNo = Convert.ToInt32(eachReport.RunNumber);

                        DataModel = ProcessData(runNo, dateTime, bstrMeterStatus, bstrResultText,
                                                  bstrSMVResult, _IsCorrectedPublished);

                        if (DataModel != null)
                        {
                            lstHistoryLog.Add(DataModel);
                        }
                    }
                }


                if (baseLineJoin != null)
                {
                    // Reports without a run number get no row, so only the reports with one are
                    // counted; any other difference returns before the view is refreshed or any
                    // device sync is run.
                    if (baseLineJoin.Count(r => r.RunNumber != null) != lstHistoryLog.Count)
                    {
                        return;
                    }
                }

                // Syncing needs a view. It disables the meter status tab, copies newer device runs
                // into the database and then re-enables the tab. The rows above come from reports
                // read before the sync, so newly copied runs appear only on a later load.
                if (View != null)
                {
                    if (SyncDataAvailInDevice())
                    {
                        log.Info("MeterStatus::Sync data exist in device");
                        EnableDisableControls(false);
                        SyncGen5HistoryData();
                        EnableDisableControls(true);
                    }
                    View.UpdateDataSource();
                }
            }
            else
            {
                // With no reports, the view is still refreshed and nothing is added.
                if (View != null)
                {
                    View.UpdateDataSource();
                }
            }

        }
        /// <summary>
        /// Rebuilds historyLogMV with up to fetchData rows. With id "MeterStatus", rows start at
        /// the newest report; otherwise reports are skipped until one whose ID equals id, and that
        /// report and every older one follow. Example: fetchData 5 with id matching the third
        /// report gives rows for the third to seventh reports, when each has a run number. Returns
        /// null when there is no device or no report.
        /// </summary>
        public ObservableCollection<HistoryStatusTable> RetrievePreviousMVData(string id, int fetchData, List<MVReport> reportCollected = null)
        {
            List<MVReport> _Reports = null;
            // A fresh context replaces the shared one, so later loads and syncs on this instance
            // also use it.
            _dbContext = new MeterVerificationContext();
            // Callers holding the returned collection see it emptied here and refilled below.
            historyLogMV.Clear();
            bool IsEncrypted = false;
            bool _IsCorrectedPublished = false;
            var bstrSMVResultCode = string.Empty;
            // Counts every report processed from the starting one, including reports without a run
            // number, so those use up part of fetchData. A fetchData of 0 or less is never
            // reached, so all remaining rows are added.
            int count = 0;

            HistoryAbortDictionary = new Dictionary<string, string>();

            if (Device == null)
                return null;

            var _MvDbData = new MVDeviceData(Device);

            StatusCode GetStatus;

            string NDDAFinalAssnNo = Device.ReadValue<string>("FinalAssemblyNumber");
            string CPFinalAssnNo = Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber");
            if (!Device.IsGen5Device && Device.Identity.DeviceTypeCode != 75 && Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79)
            {
                _Reports = _Reports == null ? _dbContext.GetReportCollection(_MvDbData.CPHartDeviceID,
                                                                             _MvDbData.SensorSerialNumber,
                                                                             Device.DeviceName, NDDAFinalAssnNo,
                                                                             CPFinalAssnNo, true) : reportCollected;
            }
            else
            {
                TimeZone = Device.ReadValue<float>("TimeZoneUnits");
                DaylightSettings = Device.ReadValue<bool>("DayLightSavingsTime") ? 1 : 0;

                _Reports = _Reports == null ? _dbContext.GetReportCollectionCPID(_MvDbData.CPHartDeviceID,
                                                                             _MvDbData.SensorSerialNumber,
                                                                             Device.DeviceName, NDDAFinalAssnNo,
                                                                             CPFinalAssnNo, true) : reportCollected;
            }

            int? baselineCount = _Reports.Max(y => y.BaselineCount);

            var lstReports = new List<MVReport>();
            List<MVReport> baseLineJoin = new List<MVReport>();

            if (baselineCount != null)
            {
                lstReports = _Reports.Where(r => r.BaselineCount == baselineCount).ToList();
                baseLineJoin = ReportCollectionWithbaselineCnt(_Reports, lstReports);

            }
            else
            {
                baseLineJoin = ReportCollwithOutBaseLinCnt(_Reports);
            }

            _Reports = baseLineJoin.OrderByDescending(x => x.ROWID).ToList();

            if (_Reports != null && _Reports.Count > 0)
            {
                var process = false;
                foreach (var eachReport in _Reports)
                {
                    // Once process is set it stays set, so every report after the matching one is
                    // taken as well.
                    if (id != "MeterStatus")
                    {
                        if (eachReport.ID == id)
                        {
                            process = true;
                        }
                        if (!process)
                        {
                            continue;
                        }
                    }

                    count++;

                    GetStatus = StatusCode.Bad;
                    if (eachReport.RunNumber != null)
                    {

                        string bstrMeterStatus = string.Empty;
                        string bstrResultText = string.Empty;
                        int sourceType = eachReport.SourceType.Value;
                        // Unlike LoadMeterVerificationData, a Gen5 run with no stored initiated
                        // time keeps the current time here.
                        var dateTime = DateTime.Now;
                        int _SMVResult;

                        var _MVRunDataList = _dbContext.GetMVDataList(eachReport);
                        GetDataItemValue<double>(_MVRunDataList, "FCFVDatalog_LPONormalizedData", out GetStatus);
                        GetDataItemValue<double>(_MVRunDataList, "FCFVDatalog_RPONormalizedData", out GetStatus);
                        bool MVState = GetDataItemValue<bool>(_MVRunDataList, "MVState", out GetStatus);
                        bool isMVStateRead = StatusCode.IsGood(GetStatus);
                        int MVAbortCode = GetDataItemValue<int>(_MVRunDataList, "AbortCode", out GetStatus);
                        int MVStateAtAbort = GetDataItemValue<int>(_MVRunDataList, "StateAtAbort", out GetStatus);
                        var DeviceType = GetDataItemValue<int>(_MVRunDataList, "DeviceTypeCode", out GetStatus);
                        if (MVStateAtAbort == -1)
                        {
                            MVStateAtAbort = GetDataItemValue<int>(_MVRunDataList, "AbortStatus", out GetStatus);
                        }
                        string sFRF_MV_Output_State = GetDataItemValue<string>(_MVRunDataList, "FRF_MV_Output_State", out GetStatus);
                        ushort _FRF_MV_Output_State = 0;
                        UInt16.TryParse(sFRF_MV_Output_State, out _FRF_MV_Output_State);

                        if (eachReport.SourceType == 1)
                        {
                            _IsCorrectedPublished = true;
                        }
                        else
                        {
                            _IsCorrectedPublished = false;
                        }

                        HistoryStatusTable DataModel;

                        if (!Device.IsGen5Device
                            && DeviceType != 75 && Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79)
                        {
                            dateTime = SciChart.Core.Extensions.IComparableExtensions.ToDateTime(eachReport.DateTime as IComparable);
                            int nStatus = GetDataItemValue<int>(_MVRunDataList, "FCFVDatalog_Status", out GetStatus);
                            MVAbortCode = nStatus & 0xF;
                            MVStateAtAbort = (nStatus >> 4) & 0x7;

                            if (MVStateAtAbort != 0)
                            {
                                bstrMeterStatus = Device.ResourceProvider.GetString("Abort");
                                _SMVResult = Convert.ToUInt16(SMVResult.Abort);
                            }
                            else
                            {
                                if ((nStatus & 0x80) == 0x80)
                                {
                                    bstrMeterStatus = Device.ResourceProvider.GetString("Fail");
                                    _SMVResult = Convert.ToUInt16(SMVResult.Fail);
                                }
                                else
                                {
                                    bstrMeterStatus = Device.ResourceProvider.GetString("Pass");
                                    _SMVResult = Convert.ToUInt16(SMVResult.Pass);
                                }

                            }
                            bstrResultText = bstrMeterStatus;
                        }
                        else
                        {
                            // Here the initiated time is looked up in the run's data list rather
                            // than by report.
                            var _InitDate = _dbContext.GetMVData(_MVRunDataList, "FCFVDatalog_TimeInitiated");
                            if (_InitDate != null)
                            {
                                long _Date;
                                long.TryParse(_InitDate.Value, out _Date);
                                dateTime = FromUnixTime(_Date);
                            }

                            IsEncrypted = (Device.Identity.DeviceTypeCode == 75 && MVAbortCode == 0 && MVStateAtAbort == 15);
                            if ((MVAbortCode == 0 && MVStateAtAbort == 16) || IsEncrypted)
                            {
                                if (eachReport.Result != null)
                                {
                                    bstrMeterStatus = Convert.ToBoolean(eachReport.Result) ? Device.ResourceProvider.GetString("Pass") : Device.ResourceProvider.GetString("Fail");
                                    _SMVResult = Convert.ToBoolean(eachReport.Result) ? Convert.ToUInt16(SMVResult.Pass) : Convert.ToUInt16(SMVResult.Fail);
                                }
                                else
                                {
                                    bstrMeterStatus = isMVStateRead && Convert.ToBoolean(MVState) ? Device.ResourceProvider.GetString("Pass") : Device.ResourceProvider.GetString("Fail");
                                    _SMVResult = isMVStateRead && Convert.ToBoolean(MVState) ? Convert.ToUInt16(SMVResult.Pass) : Convert.ToUInt16(SMVResult.Fail);
                                }
                                bstrResultText = bstrMeterStatus;

                            }
                            else
                            {
                                bstrMeterStatus = Device.ResourceProvider.GetString("Abort");
                                bstrResultText = bstrMeterStatus;
                                _SMVResult = Convert.ToUInt16(SMVResult.Abort);
                            }
                        }


                        switch (_SMVResult)
                        {
                            case (ushort)SMVResult.Pass:
                                bstrSMVResultCode = Device.ResourceProvider.GetString("SMVPassResult");
                                bstrMeterStatus = ProLinkPath.GetAbsoultePath("Images/ticks_new.png");
                                bstrMeterStatus = "File:///" + bstrMeterStatus;
                                break;
                            case (ushort)SMVResult.Fail:
                                bstrSMVResultCode = CheckReason(_FRF_MV_Output_State);
                                bstrMeterStatus = ProLinkPath.GetAbsoultePath("Images/cancel_new.png");
                                bstrMeterStatus = "File:///" + bstrMeterStatus;
                                break;
                            case (ushort)SMVResult.Abort:
                                bstrSMVResultCode = GetMeterVerificationStausString("AbortCodeMessage", MVAbortCode.ToString());
                                bstrSMVResultCode = bstrSMVResultCode.Replace(".", string.Empty);
                                var AbortCodeCorr = GetMeterVerificationStausString("AbortCodeCorrectionMessage", MVAbortCode.ToString());

                                if (!HistoryAbortDictionary.ContainsKey(bstrSMVResultCode) && MVAbortCode != 0 && MVAbortCode != 1)
                                {
                                    HistoryAbortDictionary.Add(bstrSMVResultCode, AbortCodeCorr);
                                }
                                bstrMeterStatus = ProLinkPath.GetAbsoultePath("Images/exclamatory_new.png");
                                bstrMeterStatus = "File:///" + bstrMeterStatus;
                                
                                break;
                        }

                        DataModel = ProcessData(Convert.ToInt32(eachReport.RunNumber), dateTime, bstrMeterStatus, bstrResultText,
                                                 bstrSMVResultCode, _IsCorrectedPublished);
                        
                        if (DataModel != null)
                        {
                            historyLogMV.Add(DataModel);
                            // The page ends once the processed count reaches fetchData; the count
                            // is checked only after a row is added.
                            if (count == fetchData)
                            {
                                break;
                            }
                        }
                    }
                }

                return historyLogMV;
            }
            return null;
        }


        /// <summary>
        /// On the Gen5 path the Unix time is treated as device local time and shifted back by the
        /// device time zone and the daylight hour. Example: TimeZoneUnits 5.5 with daylight saving
        /// on subtracts 6.5 hours, which is 23400 seconds. For other devices FromUnixTime yields a
        /// UTC value, which TimeZoneInfo.ConvertTimeToUtc returns unchanged, so the input comes
        /// back as it was.
        /// </summary>
        internal long ConvertTimeFromUnixToUtc(long date)
        {
            DateTime currentTime = FromUnixTime(date);
            DateTime utcTime = DateTime.UtcNow;
            if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == 75 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79)
            {
                float tweakTimezone = Device.ReadValue<float>("TimeZoneUnits");
                int tweakDayLightSaving = Device.ReadValue<bool>("DayLightSavingsTime") ? 1 : 0;

                tweakTimezone *= -1;
                tweakDayLightSaving *= -1;
                utcTime = currentTime.AddHours(tweakTimezone).AddHours(tweakDayLightSaving);

            }
            else
            {
                utcTime = TimeZoneInfo.ConvertTimeToUtc(currentTime);
            }
            return ToUnixTime(utcTime);
        }

        /// <summary>
        /// Subtracts the epoch without checking the DateTime's Kind, so local or unspecified values
        /// are counted as if they were UTC. Convert.ToInt64 rounds fractional seconds to the
        /// nearest whole second, and to even on a tie.
        /// </summary>
        internal long ToUnixTime(DateTime date)
        {
            DateTime epoc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return Convert.ToInt64((date - epoc).TotalSeconds); 
        }
        /// <summary>
        /// Walks all reports with the newest ROWID first and keeps those whose ROWID is at least
        /// that of the first entry of _Baselinereport. Example: ROWIDs 9 down to 1, with the
        /// baseline list starting at ROWID 6, keep 9, 8, 7 and 6. _Baselinereport must hold at
        /// least one report; the callers pass the reports filtered to the maximum baseline count.
        /// </summary>
        public List<MVReport> ReportCollectionWithbaselineCnt(List<MVReport> _AllReports, List<MVReport> _Baselinereport)
        {
            List<ReportDataSets> collect = new List<ReportDataSets>();
            MVReport startReport = null;
            List<MVReport> allReport = new List<MVReport>();

            foreach (MVReport eachReport in _AllReports.OrderByDescending(x => x.ROWID))
            {
                var Encrpt = _dbContext.GetMVData(eachReport, "AbortCode");
                var ReportDate = new ReportDataSets();
                ReportDate.Report = eachReport;
                ReportDate.TestInfo = _dbContext.GetTestInfo(eachReport);

                if (!collect.Contains(ReportDate) && eachReport.ROWID >= _Baselinereport[0].ROWID)
                {
                    collect.Add(ReportDate);
                    
                }
                // startReport takes the first report in this order, the one with the highest
                // ROWID, whether or not it passes the filter.
                if (startReport == null)
                    startReport = eachReport;

                if (startReport != null)
                {
                    if (eachReport.ROWID >= _Baselinereport[0].ROWID)
                    {
                        allReport.Add(eachReport);
                    }
                }
            }

            // Leaves the context's current report set to that newest report.
            _dbContext.Report = startReport;

            return allReport;
        }


        /// <summary>
        /// Returns a new list of the same reports ordered by descending ROWID; an empty input gives
        /// an empty list.
        /// </summary>
        public List<MVReport> ReportCollwithOutBaseLinCnt(List<MVReport> _AllRepots)
        {
            List<MVReport> allReport = new List<MVReport>();

            foreach (MVReport eachReport in _AllRepots.OrderByDescending(x => x.ROWID))
            {
                allReport.Add(eachReport);
            }

            return allReport;
        }

        /// <summary>
        /// Reads up to 20 run log slots backward from the device's last run index. Reading stops at
        /// a run the sync helper reports as existing, or at run number 0. The new runs are then
        /// stored oldest first with device details, and the original slot index is restored. Each
        /// slot waits 2 seconds, or 4 with HART, so a pass over all 20 slots waits at least 40
        /// seconds on whatever thread runs the load.
        /// </summary>
        private void SyncGen5HistoryData()
        {
            List<MVReport> lstMvReports = new List<MVReport>();
            ushort lastMVRunIndexNumber = Device.ReadValue<ushort>("LastMVRunIndexNumber");
            ushort originalMVRunIndex = lastMVRunIndexNumber;
            int changedMVCount = 0;
            const int length = 20;
            int dataIndex = 0;
            int previousVal = 0;

            while (dataIndex <= length - 1)
            {
                // val is the slot read this round, taken before the decrement. Example: last index
                // 3 reads slots 3, 2, 1 and 0; the unsigned decrement from 0 then wraps to 65535,
                // which is reset to 19, so slots 19, 18 and so on follow. An index above 19 is
                // folded by the modulo, so 25 reads slot 5 first.
                var val = (length + lastMVRunIndexNumber) % length;
                lastMVRunIndexNumber--;
                if (lastMVRunIndexNumber == 65535)//0xffff
                {
                    lastMVRunIndexNumber = 19;
                }

                _Sync.SetDataLogIndex(val);
                if (Device.IsFeatureEnabled("IsHart"))
                {
                    _Sync.SetDataLogIndexModbus(val);
                    // With HART the Modbus index is also set, and a further 2 seconds is waited.
                    System.Threading.Thread.Sleep(2000);
                }

                System.Threading.Thread.Sleep(2000);// better to wait for device to update data.

                var reportSync = _Sync.SyncGen5Data();
                // The first slot read sets the progress total: its run number, minus the highest
                // run number already online when that is positive and smaller, capped at 20.
                // Example: run 37 with 30 online gives 7 steps; run 37 with none online gives 20.
                if (dataIndex == 0)
                {
                    previousVal = _Sync.RunNumber;
                    changedMVCount = _Sync.RunNumber;
                    int onlineMaxRunNumber = _Sync.OnlineMaxRunNumber;
                    if (onlineMaxRunNumber < changedMVCount && onlineMaxRunNumber > 0)
                    {
                        changedMVCount -= onlineMaxRunNumber;
                    }
                    if (changedMVCount > length)
                    {
                        changedMVCount = length;
                    }
                }

                // Reading stops at the first run the sync helper reports as existing, and that run
                // is not added.
                if (_Sync.IsReportExists)
                {
                    break;
                }

                int currentRunNo = Convert.ToInt32(reportSync.RunNumber);
                // A run number of 0 ends the walk.
                if (currentRunNo == 0)
                {
                    break;
                }

                // If the device returns the same run number as the previous slot, it has not yet
                // switched to the new index. The slot index is stepped back and dataIndex is kept,
                // so the same slot is read again, which can repeat without limit if the device
                // never changes.
                if (previousVal == currentRunNo && dataIndex != 0)
                {
                    lastMVRunIndexNumber++;
                    continue;
                    
                }
                previousVal = currentRunNo;
                // Runs without a core processor ID or sensor serial number are skipped but still
                // advance dataIndex, so they use up one of the 20 reads.
                if (reportSync.CPHartUniqueID != null && reportSync.SensorSerialNumber != null)
                {
                    lstMvReports.Add(reportSync);

                    // Progress is shown only while dataIndex is below changedMVCount.
                    if (dataIndex < changedMVCount && View != null)
                    {
                        View.ShowStatus(false, dataIndex, changedMVCount);
                    }
                }
                dataIndex++;
            }

            if (lstMvReports.Count > 0)
            {
                // These defaults are used when the device read throws or returns an empty assembly
                // number; the error is logged and storing goes on.
                string finalAssemblyNumber = "0";
                string sensorType = string.Empty;

                try
                {
                    string val = Device.ReadValue<string>("FinalAssemblyNumber");
                    sensorType = Device.ReadValue<string>("SensorType_Str16");
                    if (!string.IsNullOrEmpty(val))
                    {
                        finalAssemblyNumber = val;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("HistoryMeterStatusViewModel::Exception Captured", ex);
                }

                // Reports are stored in ascending run number order, and each is saved with its
                // device info before the next one is added.
                foreach (var reportToHandle in lstMvReports.OrderBy(Run => Convert.ToInt32(Run.RunNumber)).ToList())
                {

                    _dbContext.AddReport(reportToHandle);
                    var meterInfoData = new MVDeviceInfo();

                    meterInfoData.TransmitterModel = Device.DeviceName;
                    meterInfoData.Tag = Device.Identity.DeviceTag;
                    meterInfoData.TransmitterSerialNumber = finalAssemblyNumber;
                    meterInfoData.SensorModel = sensorType;
                    meterInfoData.ReportID = reportToHandle.ID;
                    meterInfoData.MVReport = reportToHandle;


                    _dbContext.AddDeviceInfo(meterInfoData);
                    _dbContext.Save();
                }
            }

            // The original slot index is written back whether or not any runs were stored, so the
            // device ends on the slot it started from.
            _Sync.SetDataLogIndex(originalMVRunIndex);
            if (Device.IsFeatureEnabled("IsHart"))
            {
                _Sync.SetDataLogIndexModbus(originalMVRunIndex);
            }
            if (View != null)
            {
                View.ShowStatus(true, 0, 0);
            }
        }

        /// <summary>
        /// Enables or disables the MeterStatusTab control inside the MCMeterStatus widget. When the
        /// widget context, collection, widget or control is absent, nothing changes.
        /// </summary>
        private void EnableDisableControls(bool enable)
        {
            if (_DeviceWidget != null && _DeviceWidget.Context != null
                && _DeviceWidget.Context.WidgetCollection != null &&
                    _DeviceWidget.Context.WidgetCollection.Contains("MCMeterStatus"))
            {
                var deviceWidget = _DeviceWidget.Context.WidgetCollection["MCMeterStatus"];
                if (deviceWidget != null)
                {
                    var tabItem = deviceWidget.GetControl("MeterStatusTab") as IProLinkControl;
                    if (tabItem != null)
                    {
                        tabItem.Enabled = enable;
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether the device holds a run newer than any run stored for it. Gen5 path
        /// devices point the run log at their last run slot, others at slot 0. The run number is
        /// read only if that write succeeds; a failed write leaves 0, which is greater only than a
        /// negative stored maximum. Example: device run 42 against a stored maximum of 40 returns
        /// true; 40 against 40 returns false.
        /// </summary>
        public bool SyncDataAvailInDevice()
        {
            int currentIndex = 0;
            const int totalAvail = 20;
            int lastRunNo = 0;

            if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == 75 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79)// For Gen 5 Device the datalog run data log should be obtained from last run index number available in the device
            {
                var lastMVRunIndexNumber = Device.ReadValue<ushort>("LastMVRunIndexNumber");
                currentIndex = (totalAvail + lastMVRunIndexNumber) % totalAvail;
            }

            if (StatusCode.IsGood(Device.Write("FCFVDatalog_Index", currentIndex)))
            {
                lastRunNo = Device.ReadValue<ushort>("FCFVDatalog_RunNumber");
            }
            int onlineMaxRunNumber = _dbContext.GetOnlineMaxRunNumber(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber, Device.DeviceName);

            if (lastRunNo > onlineMaxRunNumber)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the values into a new row and shifts InitiatedTime with the TimeZone and
        /// DaylightSettings properties set by the current load. The callers pass an image path as
        /// SMVResult and the reason text as Reason.
        /// </summary>
        public HistoryStatusTable ProcessData(int RunNumber, DateTime InitiatedTime, string SMVResult, string ResultText, string Reason, bool ReportExist)
        {
            HistoryStatusTable ReportCollection = new HistoryStatusTable();
            ReportCollection.RunNumber = RunNumber;
            ReportCollection.DateTime = ConvertToSystemTimeZone(InitiatedTime, TimeZone, DaylightSettings);
            ReportCollection.SMVResult = SMVResult;
            ReportCollection.ResultText = ResultText;
            ReportCollection.Reason = Reason;
            ReportCollection.IsReportExist = ReportExist;

            return ReportCollection;
        }

        /// <summary>
        /// Masks the output state with 32704, which keeps bits 6 to 14, and maps a single set bit
        /// to its message; bits 13 and 14 share one message. Two or more set bits, or none, give
        /// Unknown. Example: 133 masks to 128 and gives FaileBit7; 320 masks to 320, with bits 6
        /// and 8 set, and gives Unknown. Convert.ToUInt16 throws OverflowException for values
        /// outside 0 to 65535.
        /// </summary>
        public string CheckReason(int FailedBit)
        {
            string fail = string.Empty;

            switch (Convert.ToUInt16(FailedBit) & 32704)
            {
                case 64:
                    fail = Device.ResourceProvider.GetString("FaileBit6");
                    break;

                case 128:
                    fail = Device.ResourceProvider.GetString("FaileBit7");
                    break;

                case 256:
                    fail = Device.ResourceProvider.GetString("FaileBit8");
                    break;

                case 512:
                    fail = Device.ResourceProvider.GetString("FaileBit9");
                    break;

                case 1024:
                    fail = Device.ResourceProvider.GetString("FaileBit10");
                    break;

                case 2048:
                    fail = Device.ResourceProvider.GetString("FaileBit11");
                    break;

                case 4096:
                    fail = Device.ResourceProvider.GetString("FaileBit12");
                    break;

                case 32768:
                case 16384:
                case 8192:
                    fail = Device.ResourceProvider.GetString("FaileBit13");
                    break;

                default:
                    fail = Device.ResourceProvider.GetString("Unknown");
                    break;
            }

            return fail;
        }


        /// <summary>
        /// Finds the enumeration named groupName in the device configuration, matches code against
        /// its values and returns the localized label. It returns an empty string when the group or
        /// the value is absent, so an unknown abort code gives empty message text.
        /// </summary>
        private string GetMeterVerificationStausString(string groupName, string code)
        {
            var enumDefinition = Device.NDDADeviceConfiguration.GetEnumeration(groupName);
            if (enumDefinition != null)
            {
                var item = enumDefinition.GetItemMatchingValue(code);
                if (item != null)
                {
                    return Device.ResourceProvider.GetString(item.Label);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Looks up itemName in the run's stored data. An absent or empty value sets statusCode to
        /// Bad and returns -1 converted to T: -1 for int and double, true for bool and "-1" for
        /// string, so callers must test the status rather than the value. Otherwise, if the device
        /// defines the item, the text is converted to its native type and back to a string before
        /// the final conversion. statusCode stays Good, and ConvertTo throws when the text cannot
        /// become T.
        /// </summary>
        public T GetDataItemValue<T>(List<MVData> mvDataList, string itemName, out StatusCode statusCode) where T : IConvertible
        {
            statusCode = StatusCode.Good;
            var dataValue = _dbContext.GetMVData(mvDataList, itemName);

            if (dataValue == null || string.IsNullOrEmpty(dataValue.Value))
            {
                statusCode = StatusCode.Bad;
                return ConvertTo<T>(-1);
            }

            var dataItem = Device.GetDataItemDefinition(itemName);
            if (dataItem != null)
            {
                object dataItemValue;
                LanguageNeutralConvertor.ConvertValueToNativeType(dataItem.DataType, dataValue.Value, out dataItemValue);
                dataValue.Value = dataItemValue.ToString();
            }
            else
            {
                return ConvertTo<T>(dataValue.Value);
            }

            return ConvertTo<T>(dataValue.Value);
        }

        /// <summary>
        /// Convert.ChangeType throws InvalidCastException, FormatException or OverflowException
        /// when the value cannot become T.
        /// </summary>
        public T ConvertTo<T>(object sourceValue) where T : IConvertible
        {
            return (T)Convert.ChangeType(sourceValue, typeof(T)); // converts any value to this type.
        }

        /// <summary>
        /// Non-Gen5 devices keep the time unchanged but marked Unspecified. Gen5 path devices add
        /// timeZone hours and then daylightSettings hours. Example: 12:00 with timeZone -6 and
        /// daylightSettings 1 gives 07:00. If an addition goes past the DateTime range, the error
        /// is logged and the current local time is returned.
        /// </summary>
        public DateTime ConvertToSystemTimeZone(DateTime actualDate, float timeZone, int daylightSettings)
        {
            var unspecifyDate = DateTime.Now;
            try
            {
                if (!Device.IsGen5Device && Device.Identity.DeviceTypeCode != 75 && Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79)
                {
                    unspecifyDate = DateTime.SpecifyKind(Convert.ToDateTime(actualDate), DateTimeKind.Unspecified);
                    return unspecifyDate;
                }
                var dateTarget = Convert.ToDateTime(actualDate);
                var tempTime = dateTarget.AddHours(timeZone);
                unspecifyDate = tempTime.AddHours(daylightSettings);

                return unspecifyDate;
            }
            catch (ArgumentOutOfRangeException e)
            {
                log.Error("HistoryMeterStatusViewModel::ConvertToSystemTimeZone - Inner Exception:" + e.Message);
            }
            return unspecifyDate;
        }
        /// <summary>
        /// Returns a UTC DateTime that many seconds after the Unix epoch; negative values go before
        /// it.
        /// </summary>
        private DateTime FromUnixTime(long unixTime)
        {
            var epoc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoc.AddSeconds(unixTime);
        }

        /// <summary>
        /// Stops the History status collection thread
        /// </summary>
        public void StopThread()
        {
            // Does nothing when no worker exists. Otherwise it requests cancellation, disposes the
            // worker and clears the field, so a later LoadCollection starts a fresh one.
            if (MCHistoryStatus != null)
            {
                MCHistoryStatus.CancelAsync();
                MCHistoryStatus.Dispose();
                MCHistoryStatus = null;
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// This class has no finalizer calling Dispose(false), so disposal happens only through
        /// this call.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes the device and view passed to the constructor, so callers must not use them
        /// afterwards.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (lstHistoryLog != null)
                {
                    lstHistoryLog.Clear();
                    lstHistoryLog = null;
                }

                if (HistoryAbortDictionary != null)
                {
                    HistoryAbortDictionary.Clear();
                    HistoryAbortDictionary.Clear();
                }

                if (Device != null)
                {
                    Device.Dispose();
                    Device = null;
                }

                if (View != null)
                {
                    View.Dispose();
                    View = null;
                }
            }
        }

        #endregion
    }
}
