/*
 * Reads up to twenty alert history entries from a device on a BackgroundWorker and hands them to a
 * view through UpdatedataSource. For each slot index, the worker writes the index to the device,
 * waits briefly and reads four items. It turns each non-empty entry into an AlertHistoryLog row,
 * using the device's enumerations and resource strings. LoadCollection cancels any previous worker
 * and clears the shared list under a lock before starting a new one, while StopThread and the
 * _Disposed flag end a running loop. AlertHistoryLog parses the timestamp text into a nullable
 * DateTime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.Controls
{
    /// <summary>
    /// Owns the list that the view's grid binds to; either view reference may be null, and only the
    /// non-null ones are called back.
    /// </summary>
    public class MCAlertHistoryViewModel : IDisposable
    {
        #region Private Member Variable

        /// <summary>
        /// View and OldView are the two callback targets; AlertHistoryLogView passes itself as
        /// OldView and null as View.
        /// </summary>
        private readonly MCAlertHistory View;
        private readonly AlertHistoryLogView OldView;
        /// <summary>
        /// The current worker; LoadCollection replaces it and StopThread sets it to null.
        /// </summary>
        public BackgroundWorker MCAlertHistory;
        private WidgetDefinition Definition;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared with the grid and filled from the worker thread; adds and clears take _listLock.
        /// </summary>
        public List<AlertHistoryLog> _lstAlertHistory = new List<AlertHistoryLog>();
        private bool _IsWidgetActive;
        private bool _IsAlertFileTransferInProgress;
        public ClientNDDADevice Device;
        /// <summary>
        /// Set by StopThread and cleared by LoadCollection; the loop checks it together with its
        /// own worker's CancellationPending.
        /// </summary>
        private bool _Disposed;
        private readonly object _listLock = new object();

        #endregion

        #region Public Property
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is widget active.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is widget active; otherwise, <c>false</c>.
        /// </value>
        public bool IsWidgetActive
        {
            get { return _IsWidgetActive; }
            set { _IsWidgetActive = value; }
        }

        public bool IsAlertFileTransferInProgress
        {
            get { return _IsAlertFileTransferInProgress; }
            set { _IsAlertFileTransferInProgress = value; }
        }

        /// <summary>
        /// Gets or sets the alert history list.
        /// </summary>
        /// <value>The alert history list.</value>
        public List<AlertHistoryLog> lstAlertHistory
        {
            get { return _lstAlertHistory; }
            set { _lstAlertHistory = value; }
        }

        #endregion

        #region Constructor

        public MCAlertHistoryViewModel(ClientNDDADevice _Device, MCAlertHistory _AlertHistoryLogView, AlertHistoryLogView _AlertHistoryOldView)
        {
            this.Device = _Device;
            if (_AlertHistoryOldView != null)
            {
                this.OldView = _AlertHistoryOldView;
            }

            if (_AlertHistoryLogView != null)
            {
                this.View = _AlertHistoryLogView;
            }

            if (_Device != null)
            {
                // Widget definition looked up by name; released in Dispose.
                this.Definition = _Device.DeviceConfiguration.GetWidgetDefinition("MCAlertsArchive");
            }
        }

        #endregion

        #region Alert History Data Collection
        
        public void LoadCollection()
        {
            // Any previous worker is cancelled first, and the list is cleared under the same lock
            // the worker uses to add to it.
            StopThread();
            lock (_listLock)
            {
                _lstAlertHistory.Clear();
            }
            // Reset after StopThread set it, so the new worker is not stopped at once; an older
            // worker still exits through its own CancellationPending.
            _Disposed = false;

            this.MCAlertHistory = new BackgroundWorker()
            {
                WorkerSupportsCancellation = true
            };

            this.MCAlertHistory.DoWork += new DoWorkEventHandler(MCAlertHistory_DoWork);
            this.MCAlertHistory.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MCAlertHistory_RunWorkerCompleted);
            this.MCAlertHistory.RunWorkerAsync();
        }

        private void MCAlertHistory_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Disposing the worker after each run also sets _Disposed, which a later
            // LoadCollection resets.
            if (sender == this.MCAlertHistory)
            {
                // The sender check keeps a late completion from a replaced worker from stopping
                // the current one.
                StopThread();
            }
        }

        private void MCAlertHistory_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            try
            {
                // Slots 0 through 19 inclusive, twenty in all; a cancelled or stopped worker
                // leaves at the next slot.
                for (int i = 0; i <= 19; i++)
                {
                    if (_Disposed || worker.CancellationPending)
                    {
                        return;
                    }

                    StatusCode writeStatus = Device.Write("AlertHistoryEventHistoryIndex", i);

                    // Waits 50 ms between selecting the index and reading its entry, so twenty
                    // slots take at least one second.
                    Thread.Sleep(50);

                    if (!StatusCode.IsGood(writeStatus))
                    {
                        log.Error(string.Format("MCAlertHistoryViewModel :: MCAlertHistory_DoWork : Write is Failed. StatusCode : {0}", writeStatus));
                        // A failed index write is logged and that slot is skipped.
                        continue;
                    }

                    ItemCollection ItemsRequestCollection = new ItemCollection();

                    string[] ArrHistoryIndexList = { "AlertHistoryEventID", "AlertHistoryEventState", "AlertHistoryEventTimeStamp", "AlertHistoryTimeStamp" };

                    foreach (string stritem in ArrHistoryIndexList)
                    {
                        ItemsRequestCollection.Add(new Item(stritem));
                    }

                    ItemValueResultCollection results = new ItemValueResultCollection();
                    DiagnosticInfoCollection diagnostics = new DiagnosticInfoCollection();
                    Device.Read(new OperationContext(), ItemsRequestCollection, out results, out diagnostics);                    

                    // A row is built only when at least four results came back and all four values
                    // are non-null; otherwise the slot is skipped without a log entry.
                    if (StatusCode.IsGood(writeStatus) && results.Count >= 4 && results[0].Value != null && results[1].Value != null && results[2].Value != null && results[3].Value != null)
                    {
                        // An entry counts when its event ID or state is non-zero, or results[3]
                        // lies between 86400 and 4294880896 inclusive. For example, ID 0, state 0
                        // and results[3] of 100 is skipped, while the same with 90000 is kept.
                        if (Convert.ToUInt32(results[0].Value) != 0 || Convert.ToUInt32(results[1].Value) != 0 || (Convert.ToUInt32(results[3].Value) <= 4294880896 && Convert.ToUInt32(results[3].Value) >= 86400))
                        {
                            EnumItemDefinition EventIDEnumeration = (Device).NDDADeviceConfiguration.GetEnumeration("AlertHistoryEventIDEnumeration").GetItemMatchingValue(results[0].Value);

                            string AlertName = Device.ResourceProvider.GetString(EventIDEnumeration.Label);

                            string Category = string.Empty;

                            // The category comes from reading the alert's SeverityItem from the
                            // device and mapping it through AlertSeverityEnumeration; alerts
                            // without a severity item get the Gen5AlertIgnore text.
                            if (!string.IsNullOrWhiteSpace(EventIDEnumeration.SeverityItem))
                            {
                                int que = Device.ReadValue<int>(EventIDEnumeration.SeverityItem);

                                EventIDEnumeration = (Device).NDDADeviceConfiguration.GetEnumeration("AlertSeverityEnumeration").GetItemMatchingValue(que);

                                Category = Device.ResourceProvider.GetString(EventIDEnumeration.Label);
                            }
                            else
                            {
                                Category = Device.ResourceProvider.GetString("Gen5AlertIgnore");
                            }

                            // The same variable now holds the state item, whose Label gives the
                            // action text.
                            EventIDEnumeration = (Device).NDDADeviceConfiguration.GetEnumeration("AlertHistoryEventStateEnumeration").GetItemMatchingValue(results[1].Value);

                            string Action = Device.ResourceProvider.GetString(EventIDEnumeration.Label);

                            string TimeZone = string.Empty;

                            // The timestamp text from results[2] is dropped when the state item's
                            // value is 2, which leaves the row's time null.
                            if (Convert.ToInt16(EventIDEnumeration.Value) != 2)
                            {                            
                                TimeZone = Convert.ToString(results[2].Value);
                            }

                            AlertHistoryLog objAlertHistoryLog = new AlertHistoryLog(AlertName, Category, Action, TimeZone);

                            // CancelAsync in LoadCollection runs before it takes this lock to
                            // clear the list, so this check stops a cancelled worker from adding a
                            // row after the clear.
                            lock (_listLock)
                            {
                                if (worker.CancellationPending)
                                {
                                    return;
                                }

                                _lstAlertHistory.Add(objAlertHistoryLog);
                            }
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an unparseable timestamp in AlertHistoryLog, ends the
                // loop here, and the rows gathered so far are still shown.
                log.Error("MCAlertHistoryViewModel :: MCAlertHistory_DoWork : Exception Ocuured", ex);
            }

            //Binding Data Collection
            if (View != null)
            {                
                View.UpdatedataSource();
            }

            if (OldView != null)
            {
                OldView.UpdatedataSource();
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Stops the thread.
        /// </summary>
        public void StopThread()
        {
            // Does nothing when there is no current worker; otherwise it cancels and drops the
            // worker and sets _Disposed, which the running loop sees at its next slot.
            if (this.MCAlertHistory != null)
            {
                this.MCAlertHistory.CancelAsync();
                this.MCAlertHistory.Dispose();
                this.MCAlertHistory = null;
                _Disposed = true;
            }

        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Core dispose logic
        /// </summary>
        /// <param name="isDisposing">true if the object is actually disposing</param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Empties and releases the list and disposes the widget definition.
            if (isDisposing)
            {
                if (_lstAlertHistory != null)
                {
                    _lstAlertHistory.Clear();
                    _lstAlertHistory = null;
                }

                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// One grid row: the alert name, category, action and the optional event time held in TimeZone.
    /// </summary>
    public class AlertHistoryLog
    {
        public string AlertName { get; set; }
        public string Category { get; set; }
        public string Action { get; set; }
        public DateTime? TimeZone { get; set; }

        public AlertHistoryLog(string alertname, string catagory, string action, string datetime)
        {
            AlertName = alertname;
            Category = catagory;
            Action = action;

            // Blank or whitespace text gives a null time; any other text goes through
            // Convert.ToDateTime with the current culture and throws FormatException when it
            // cannot be parsed.
            if (!string.IsNullOrWhiteSpace(datetime))
            {
                TimeZone = Convert.ToDateTime(datetime);     
            }
            else
            {
                TimeZone = null;
            }
        }
    }
}
