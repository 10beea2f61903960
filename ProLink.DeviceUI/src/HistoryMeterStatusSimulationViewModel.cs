/*
 * Builds the history list of simulated meter verification runs. It reads run number and start time
 * pairs from the start page, walks them from the newest run to the oldest, and turns each pair
 * into a HistoryStatusTable row. Every row is shown as a pass with a tick image. Rows go into the
 * bound historyLogMV collection, which is cleared on each call. Customer details are passed
 * straight through from the start page.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DataEntityLibrary;
    using ProLink.Core.Util;
    using ProLink.MessageBox;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    internal class HistoryMeterStatusSimulationViewModel : BaseModel
    {
        public ClientNDDADevice Device;
        ObservableCollection<HistoryStatusTable> _historyLogMV;
        public MCMeterHistory History;
        public float TimeZone { get; set; }

        public int DaylightSettings { get; set; }

        public Dictionary<int, DateTime> PreviousResults { get; set; }

        /// <summary>
        /// Bound collection of rows; replacing it raises a change notice, while
        /// RetrievePreviousMVData clears and refills this same instance.
        /// </summary>
        public ObservableCollection<HistoryStatusTable> historyLogMV
        {
            get { return _historyLogMV; }
            set
            {
                _historyLogMV = value;
                OnPropertyChanged("historyLogMV");
            }
        }

        public HistoryMeterStatusSimulationViewModel(ClientNDDADevice _Device, MCMeterHistory meterHistory)
        {
            Device = _Device;
            History = meterHistory;
            _historyLogMV = new ObservableCollection<HistoryStatusTable>();
        }
        #region Initialize Methods
        /// <summary>
        /// fetchData caps the row count: the loop stops once counter i equals it. For example,
        /// fetchData 3 with runs 1 to 5 keeps runs 5, 4 and 3; with 0 or a negative value, i never
        /// matches, so every run is added.
        /// </summary>
        public ObservableCollection<HistoryStatusTable> RetrievePreviousMVData(string id, int fetchData)
        {
            int i = 0;
            string Reason = string.Empty, SMVResStr = string.Empty, ResultText = string.Empty;
            int RunCounter;
            DateTime initiatedTime = DateTime.Now;
            // Clearing first makes each call replace the old rows instead of adding to them.
            historyLogMV.Clear();
            // PreviousResults is replaced with the start page's run number to time map on every
            // call.
            PreviousResults = History.StartPage.GetPreviousResult();
            foreach (KeyValuePair<int, DateTime> item in PreviousResults.OrderByDescending(d => d.Key))
            {
                i++;
                RunCounter = item.Key;
                initiatedTime = item.Value;
                bool ReportExist = true;
                ResultText = ResultText = Device.ResourceProvider.GetString("Pass");
                var ReasonStr = Convert.ToUInt16(SMVResult.Pass);
                Reason = Device.ResourceProvider.GetString("SMVPassResult");
                // The image path is made absolute and prefixed with a file scheme so that the view
                // can load it as a URI.
                SMVResStr = ProLinkPath.GetAbsoultePath("Images/ticks_new.png");
                SMVResStr = "File:///" + SMVResStr;
                HistoryStatusTable hist = ProcessData(RunCounter, initiatedTime, SMVResStr, ResultText, Reason, ReportExist);
                if (hist != null)
                {
                    historyLogMV.Add(hist);
                    if (i == fetchData)
                        break;
                }
            }
            return historyLogMV;
        }
        /// <summary>
        /// Copies the arguments into a new row; it never returns null, so the null check in the
        /// caller always passes.
        /// </summary>
        public HistoryStatusTable ProcessData(int RunNumber, DateTime InitiatedTime, string SMVResult, string ResultText, string Reason, bool ReportExist)
        {
            HistoryStatusTable hist = new HistoryStatusTable()
            {
                RunNumber = RunNumber,
                DateTime = InitiatedTime,
                SMVResult = SMVResult,
                ResultText = ResultText,
                Reason = Reason,
                IsReportExist = ReportExist
            };
            return hist;
        }
        public MVTestInfo GetCustomerInformation()
        {
            return History.StartPage.GetCustomerInformation();
        }

        #endregion
    }
}
