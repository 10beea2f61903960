/*
 * Shows a device's long-term SMV run history in a grid, with text filtering, printing and CSV
 * export of the selected rows. The history arrives as a CSV file fetched from the device and
 * cached under the application folder. Initialize pauses device subscriptions, builds the view
 * model and arms a short timer whose tick starts the load once the screen is up. The load compares
 * the device's last run date with the one held by the device info widget, then either parses the
 * cached file or starts a file transfer. Transfer status events drive the progress bar and end
 * either in parsing the downloaded file or in showing a failure message. Transfer completion, load
 * failure and closing the widget all pass through DoFileTransferCompleteWork, which closes the
 * transfer and resumes subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using ProLink.Core;
using ProLink.Core.Util;
using NLog;
using ProLink.Core.Client;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for MCSMVHistory.xaml
    /// </summary>
    public partial class MCSMVHistory : ProLinkWidgetControl
    {
        #region Props

        readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The transfer last started. StartFileTransfer replaces it on each attempt, and
        /// PrepareToClose and DoFileTransferCompleteWork check it.
        /// </summary>
        private FileTransferOperation TransferOperation;
        private MCSMVHistoryViewModel _MCSMVHistoryViewModel;
        /// <summary>
        /// Local path of the cached history CSV. LoadMCSMVHistoryFromSDCard sets it, and
        /// LoadSMVHistoryCompleted reads it again once the transfer has finished.
        /// </summary>
        string _Filepath = string.Empty;
        private DispatcherTimer popupTimer;
        /// <summary>
        /// Index of the next selected row to print. It survives between PrintPage calls, so each
        /// page continues where the previous one stopped. Each print click resets it.
        /// </summary>
        int i;
        public delegate void FiletransferCompleted(bool callback);
        /// <summary>
        /// Shared state. The transfer retry loop in LoadMCSMVHistoryFromSDCard counts attempts with
        /// it, and SetStatus counts failure statuses with it.
        /// </summary>
        int retryCount = 0;
        /// <summary>
        /// Outcome of the most recent StartFileTransfer attempt in the retry loop.
        /// </summary>
        bool result;
        #endregion


        #region Constructor

        public MCSMVHistory()
        {
            InitializeComponent();
        }

        #endregion


        #region Properties

        #endregion


        #region Public Methods

        /// <summary>
        /// Print and save stay disabled until a row is selected. Subscriptions are paused here and
        /// resumed only by DoFileTransferCompleteWork. The load itself is deferred to
        /// StartAfterLoad through the timer, so the progress view is shown first.
        /// </summary>
        public override void Initialize()
        {
            //Localization
            ApplyLabels();

            btnSMVHistoryPrint.IsEnabled = false;
            btnSMVHistorySave.IsEnabled = false;
            //Show Progress Bar
            SMVHistoryProgress.Visible = true;
            ProgressStatusView.Visibility = Visibility.Visible;

            //Don't retrieve data while comm screens are visible            
            Context.Device.PauseAllSubscription();
            _MCSMVHistoryViewModel = new MCSMVHistoryViewModel(Context.Device, this);
            this.DataContext = _MCSMVHistoryViewModel;

            popupTimer = new DispatcherTimer();
            // The difference of two Now readings is about 500 ms. The timer starts running as soon
            // as it is enabled, and StartAfterLoad stops it on its first tick.
            popupTimer.Interval = System.DateTime.Now.AddMilliseconds(500) - System.DateTime.Now;
            popupTimer.IsEnabled = true;
            popupTimer.Tick += new EventHandler(StartAfterLoad);
        }

        /// <summary>
        /// Returning false keeps the widget open while a transfer is running. Otherwise the
        /// transfer is closed and subscriptions are resumed before closing is allowed.
        /// </summary>
        public override bool PrepareToClose()
        {
            //isWidgetWindowisloading
            if (this.TransferOperation != null && this.TransferOperation.IsFileTransferOperationinProgress)
            {
                return false;
            }

            //Cancel File Transfer operation
            DoFileTransferCompleteWork();

            return true;
        }

        #endregion


        #region Private methods
        private void StartAfterLoad(object sender, System.EventArgs e)
        {
            // Stopping the timer first makes the load run once, not again every 500 ms.
            popupTimer.Stop();
            LoadMCSMVHistoryFromSDCard();
        }

        /// <summary>
        /// Fills headers, button texts, menu texts and messages from the resource provider. Each
        /// print and save button shares its label with the matching menu item.
        /// </summary>
        private void ApplyLabels()
        {
            ////GridView             
            SMVTime.Header = Context.ResourceProvider.GetString("AlertDateTime");
            SMVResult.Header = Context.ResourceProvider.GetString("Result");

            ProgressBarStatusText.Text = Context.ResourceProvider.GetString("MCAlertHistoryLoading");

            ////Menu
            btnSMVHistoryPrint.Content = MenuPrint.Header = Context.ResourceProvider.GetString("MCPrint");
            btnSMVHistorySave.Content = MenuSave.Header = Context.ResourceProvider.GetString("SaveButton");

            FailedToFetch.Text = Context.ResourceProvider.GetString("FileNotFound");
        }

        /// <summary>
        /// Treats the value as whole seconds after the Unix epoch in UTC. For example, 3600 gives
        /// one hour past the epoch, and 0 gives the epoch itself.
        /// </summary>
        private DateTime FromUnixTime(long unixTime)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Load the history file of transmitter from internal flash
        /// </summary>
        private void LoadMCSMVHistoryFromSDCard()
        {
            //Get Device ID for Transamitter History Record Name
            uint transmitterId = Context.Device.ReadValue<uint>("DeviceUID");
            string historyFile = string.Format("{0}SmvLongTermData.csv", transmitterId);

            // The cache folder is per device, ApplicationPath\SMVConditionArchive\<DeviceUID>, and
            // it is created if missing.
            string historyFOlderName =
                ProLinkPath.ApplicationPath + @"\SMVConditionArchive" + string.Format(@"\{0}", transmitterId);
            if (!Directory.Exists(historyFOlderName))
            {
                Directory.CreateDirectory(historyFOlderName);
            }

            //Location
            _Filepath = System.IO.Path.Combine(historyFOlderName + @"\SmvLongTermData.csv");
            //Check If Old Data Present and get key for Old SMVTest Date  
            string smvRunoldDate = string.Empty;
            // The previously seen run date comes from the device info widget, when that widget is
            // open and returns OldSMVRunDate. Otherwise smvRunoldDate stays empty, which a
            // formatted date never equals, so a transfer is started.
            IDeviceWidget _DeviceinfoWidget = null;
            if (Context.WidgetCollection.Contains("DeviceInfoWidgetScreen"))
            {
                _DeviceinfoWidget = (IDeviceWidget)Context.WidgetCollection["DeviceInfoWidgetScreen"];
            }
            if (_DeviceinfoWidget != null)
            {
                //PropertyInfo
                var propinfoOldSMVRunDate = _DeviceinfoWidget.GetObject("OldSMVRunDate");
                if (propinfoOldSMVRunDate != null)
                {
                    smvRunoldDate = propinfoOldSMVRunDate.ToString();
                }
            }

            DateTime dateRun = new DateTime();
            //Get the index of the last SMV run
            ushort recentIndexRunNumber = Context.Device.ReadValue<ushort>("LastMVRunIndexNumber");

            //Check if Write to Index is good so the value returns for the properties FCFVDatalog_RunNumber and FCFVDatalog_TimeInitiated
            if (StatusCode.IsGood(Context.Device.Write("FCFVDatalog_Index", recentIndexRunNumber)))
            {
                // Writing the index selects which datalog record the FCFVDatalog_ properties
                // report. The run number read here is not kept.
                Context.Device.ReadValue<ushort>("FCFVDatalog_RunNumber");
                //Get the value of FCFVDatalog_TimeInitiated
                uint xmt_dateTimeInitated = Context.Device.ReadValue<uint>("FCFVDatalog_TimeInitiated");
                dateRun = FromUnixTime(xmt_dateTimeInitated);
            }
            else
            {
                //try again to get it even if bad
                uint xmt_dateTimeInitated = Context.Device.ReadValue<uint>("FCFVDatalog_TimeInitiated");
                // When the index write is not good, the time is still read, without a confirmed
                // record selection.
                dateRun = FromUnixTime(xmt_dateTimeInitated);
            }
            // Both dates are compared as strings produced by DateTime.ToString, so they share the
            // current culture's format.
            string recentSMVRunDate = dateRun.ToString();

            //Only Refresh when new Data is generated comparing old SMV date and recent test SMV date just to avoid data overwrites and fetch
            if (!smvRunoldDate.Equals(recentSMVRunDate))
            {
                retryCount = 0;
                // Up to five attempts, 300 ms apart, sleeping on the calling thread, which here is
                // the UI thread of the timer tick. A true result means a read was started; the
                // file itself arrives later through SetStatus.
                while (retryCount < 5)
                {
                    result = StartFileTransfer(@"a:\SmvLog", "SmvLongTermData.csv", historyFOlderName);
                    if (result)
                    {
                        // Reset so that SetStatus counts failure statuses of this transfer from
                        // zero.
                        retryCount = 0;
                        break;
                    }
                    else
                    {
                        Thread.Sleep(300);
                        retryCount = retryCount + 1;
                    }
                }
                if (!result)
                {
                    // After five attempts that all returned false, the failure message is shown.
                    FailedToRead();
                }

            }
            else
            {
                // Same run date as before, so the cached file is parsed with no transfer. On this
                // path subscriptions stay paused until DoFileTransferCompleteWork runs on close.
                if (File.Exists(_Filepath))
                {
                    _MCSMVHistoryViewModel.ParseSMVHistoryData(_Filepath);
                    ProgressStatusView.Visibility = Visibility.Hidden;
                    return;
                }
                //This call is to handle Load History screen when no smv data is stored but data exists in SMV folder in SDCard.
                else
                {
                    FailedToRead();
                }
            }
        }
        /// <summary>
        /// Runs after SetStatus sees ReadCompleted. The view model is activated and fed only when
        /// the file exists; otherwise the screen is left as it was.
        /// </summary>
        private async void LoadSMVHistoryCompleted()
        {
            // The screen waits 3 seconds after ReadCompleted before the transfer is closed and
            // the downloaded file is checked; the wait does not hold the UI thread.
            await System.Threading.Tasks.Task.Delay(3000);
            DoFileTransferCompleteWork();
            //Check if history log is downloaded
            if (File.Exists(_Filepath))
            {
                _MCSMVHistoryViewModel.IsWidgetActive = true;
                _MCSMVHistoryViewModel.ParseSMVHistoryData(_Filepath);
                ProgressStatusView.Visibility = Visibility.Hidden;
                grdSMVHistory.Visibility = Visibility.Visible;
            }

        }
        delegate bool ProceedSMVHistoryFileTransferDelegate(string FilePath, string Filename, string destinationPath);
        /// <summary>
        /// Lists the device folder, finds Filename in the listing and starts reading that one file
        /// into destinationPath. Off the UI thread, the same call is re-run synchronously through
        /// the dispatcher. Returns false when the listing fails, is empty or lacks the file.
        /// </summary>
        private bool StartFileTransfer(string FilePath, string Filename, string destinationPath)
        {
            bool valResult = false;
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new ProceedSMVHistoryFileTransferDelegate(StartFileTransfer), FilePath, Filename, destinationPath);
            }
            else
            {
                valResult = false;
                // Each attempt gets a new operation. The progress bar and the status handler are
                // attached before the read is started.
                TransferOperation = new FileTransferOperation(Context.Device);
                this.ProgressStatusView.Visibility = Visibility.Visible;
                this.FailedToFetch.Visibility = Visibility.Hidden;

                TransferOperation.Progressbarcontrol = this.SMVHistoryProgress;

                TransferOperation.PropertyChanged += FileTransferOperation_PropertyChanged;

                var listFile = TransferOperation.GetDirFileInfo(FilePath, "a:", true, out valResult, false);
                if (listFile.Count > 0 & valResult)
                {
                    // Exact, case-sensitive name match; the first match is used.
                    var file = listFile.Where(lst => lst.FileName == Filename).FirstOrDefault();
                    if (file != null)
                    {
                        TransferOperation.DisplayFileName = false;
                        // With FileTranferApp, the list is cut down to the one file and passed to
                        // the multi-file reader. Otherwise ReadFile gets the folder with a
                        // trailing backslash, the name and the size from the listing.
                        if (TransferOperation.FileTranferApp)
                        {
                            listFile.Clear();
                            listFile.Add(file);

                            TransferOperation.ReadMultipleFile_FileTransferApp(FilePath, destinationPath, listFile, false, false);
                        }
                        else
                        {
                            TransferOperation.ReadFile(FilePath + @"\", file.FileName, file.FileSizeInBytes, destinationPath);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;

        }
        /// <summary>
        /// Progress Bar Status
        /// </summary>
        private void FileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SetStatus(sender, e);
        }
        delegate void SetStatusSMVHistoryFileTransferOperationDelegate(object sender, PropertyChangedEventArgs e);
        /// <summary>
        /// Marshals to the UI thread, then maps the operation's status to the screen. Progress
        /// updates the bar while the transfer is in progress, ReadCompleted hands off to
        /// LoadSMVHistoryCompleted, and failure statuses are counted.
        /// </summary>
        private void SetStatus(object sender, PropertyChangedEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetStatusSMVHistoryFileTransferOperationDelegate(SetStatus), sender, e);
            }
            else
            {
                FileTransferOperation transferOperation = sender as FileTransferOperation;
                if (transferOperation != null)
                {
                    log.Debug($"Printing_Progress_bar_value  {transferOperation.ProgressBarValue}\t status:- {transferOperation.fileTransferStatus}");
                    // The bar shows 90% of the transfer progress. For example, 50 shows as 45 and
                    // 100 shows as 90.
                    if (e.PropertyName == "ProgressBarValue" && transferOperation.fileTransferStatus.Equals(FileTransferStatus.InProgress))
                    {
                        (transferOperation.Progressbarcontrol as ProLinkProgressBar).UpdateProgressBarValue(Convert.ToInt32(transferOperation.ProgressBarValue * 0.9));
                    }

                    if (transferOperation.fileTransferStatus.Equals(FileTransferStatus.ReadCompleted))
                    {
                        // Unsubscribing first means later notifications from this operation cannot
                        // start a second completion.
                        transferOperation.PropertyChanged -= FileTransferOperation_PropertyChanged;
                        LoadSMVHistoryCompleted();
                    }
                    else if (transferOperation.fileTransferStatus.Equals(FileTransferStatus.FileNotFound)
                        || transferOperation.fileTransferStatus.Equals(FileTransferStatus.FileTransferCancelled)
                        || transferOperation.fileTransferStatus.Equals(FileTransferStatus.MaxTimeOutExceeded)
                        || transferOperation.fileTransferStatus.Equals(FileTransferStatus.Warning))
                    {
                        // Post-increment: FailedToRead runs on the notification where the count
                        // was 50, which is the 51st failure status after the reset to 0. The
                        // equality test makes it fire once.
                        if ((retryCount++) == 50)
                        {
                            transferOperation.PropertyChanged -= FileTransferOperation_PropertyChanged;
                            FailedToRead();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Load Error Message Handling
        /// </summary>
        private void FailedToRead()
        {
            // Hides the grid and the progress bar, shows the FileNotFound text, then closes any
            // transfer and resumes subscriptions.
            grdSMVHistory.Visibility = Visibility.Hidden;
            //Hide Progress Bar
            SMVHistoryProgress.Visible = false;
            ProgressBarStatusText.Visibility = Visibility.Hidden;
            ProgressStatusView.Visibility = Visibility.Visible;
            FailedToFetch.Visibility = Visibility.Visible;
            //Cancel Operation
            DoFileTransferCompleteWork();
        }
        /// <summary>
        /// Binds the grid to the view model's list and installs UserFilter on its default view.
        /// Removing the TextChanged handler before adding it keeps exactly one subscription,
        /// however often this method runs.
        /// </summary>
        internal void UpdateDataSource()
        {
            grdSMVHistory.ItemsSource = _MCSMVHistoryViewModel.lstSMVHistory;
            CollectionViewSource.GetDefaultView(grdSMVHistory.ItemsSource).Filter = UserFilter;
            txtFilter.TextChanged -= txtFilter_TextChanged;
            txtFilter.TextChanged += txtFilter_TextChanged;
            grdSMVHistory.Items.Refresh();
            grdSMVHistory.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// When a FileTransferOperation exists, the progress view is hidden and the transfer is
        /// closed and cancelled. Subscriptions resume in every case.
        /// </summary>
        private void DoFileTransferCompleteWork()
        {
            // Hide progress 
            if (TransferOperation != null)
            {
                // Only the most recent operation is closed and then cancelled.
                SMVHistoryProgress.Visible = false;
                ProgressBarStatusText.Visibility = Visibility.Hidden;
                TransferOperation.ExcuteCloseCommand();
                //Cancel any ongoing operation
                TransferOperation.CancelFileTransfer();
            }
            //Reactivate Tag subscriptions and other timing signals
            Context.Device.StartAllSubscription();
        }
        #endregion

        #region Event Listeners
        /// <summary>
        /// Prints the selected rows through a WinForms print dialog. Printing starts only when the
        /// user confirms with OK.
        /// </summary>
        private void btnSMVHistoryPrint_Click(object sender, RoutedEventArgs e)
        {
            i = 0;
            //i is to keep track of elements printed already
            PrintDocument doc = new PrintDocument();
            doc.PrintPage += PrintTextFileHandler;
            System.Windows.Forms.PrintDialog dialog = new System.Windows.Forms.PrintDialog();
            doc.DocumentName = "Print Document";
            dialog.Document = doc;
            dialog.AllowSelection = true;
            dialog.AllowSomePages = true;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                doc.Print();
            }
        }

        /// <summary>
        /// Called once per page, and it reads the selection again on every page. Each page draws
        /// the header row at the margin origin, then draws rows from index i until y passes the
        /// margin height. At that point it requests another page and returns without advancing i,
        /// so that row starts the next page.
        /// </summary>
        private void PrintTextFileHandler(object sender, PrintPageEventArgs e)
        {
            List<SMVHistoryLogTable> lstSMVTable = GetSelectedData();
            int x = e.MarginBounds.X;
            int y = e.MarginBounds.Y;
            int normalwidth = e.MarginBounds.Width;

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Center;
            format.Trimming = StringTrimming.EllipsisCharacter;

            Pen cellBorder = new Pen(Color.Black, 0.5f);

            // Sizes scale with the margin width against a 3300-unit reference. A margin width of
            // 660 gives zoom 0.2, a 40-wide first column and 25-wide other columns. Landscape
            // multiplies only the row-height factor, by 1.5.
            float zoom = e.MarginBounds.Width / 3300f;
            float zoom1 = zoom;
            if (e.PageSettings.Landscape == true)
            {
                zoom1 = zoom1 * 1.5f;
            }

            //list for column casption
            List<string> lstCaption = new List<string>() {
                Context.ResourceProvider.GetString("DateTime")
                ,Context.ResourceProvider.GetString("Result")
                ,Context.ResourceProvider.GetString("LPOStiff")
                ,Context.ResourceProvider.GetString("RPOStiff")
                ,Context.ResourceProvider.GetString("LPOMass")
                ,Context.ResourceProvider.GetString("RPOMass")
                ,Context.ResourceProvider.GetString("Damping")
                ,Context.ResourceProvider.GetString("DrvmA")
                ,Context.ResourceProvider.GetString("DeltaT")
                ,Context.ResourceProvider.GetString("Temperature")
                ,Context.ResourceProvider.GetString("Density")
                ,Context.ResourceProvider.GetString("LPOAmp")
                ,Context.ResourceProvider.GetString("RPOAmp")
                ,Context.ResourceProvider.GetString("DrvFreq")
                ,Context.ResourceProvider.GetString("LPOExp")
                ,Context.ResourceProvider.GetString("RPOExp")
                ,Context.ResourceProvider.GetString("LPOConf")
                ,Context.ResourceProvider.GetString("RPOConf")
                ,Context.ResourceProvider.GetString("LPOFlex")
                ,Context.ResourceProvider.GetString("RPOFlex")
                ,Context.ResourceProvider.GetString("AbortCode")
                ,Context.ResourceProvider.GetString("AbortStatus")
                ,Context.ResourceProvider.GetString("LPOPF")
                ,Context.ResourceProvider.GetString("RPOPF")
                ,Context.ResourceProvider.GetString("SensorSN")
                ,Context.ResourceProvider.GetString("SensorTP")
            };

            //first row of column caption
            for (int j = 0; j < lstCaption.Count; j++)
            {
                // Before scaling, column 0 (the date) is 200 units wide and every other column is
                // 125. Captions and row values share the index j, so the 26 captions must stay in
                // the order GetRowDataToPrint returns.
                if (j == 0)
                {
                    e.Graphics.FillRectangle(System.Drawing.Brushes.LightGray,
                    new Rectangle(x, y, Convert.ToInt32(200 * zoom), Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1)));
                    e.Graphics.DrawRectangle(cellBorder, x, y,
                   Convert.ToInt32(200 * zoom),
                   Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1)); //first row height
                    e.Graphics.DrawString(lstCaption[j], new System.Drawing.Font("Arial", 10.5f * zoom),
                   System.Drawing.Brushes.Black, new RectangleF(x, y, Convert.ToInt32(200 * zoom), Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1)), format);
                    x = x + Convert.ToInt32(200 * zoom);
                }
                else
                {
                    e.Graphics.FillRectangle(System.Drawing.Brushes.LightGray,
                   new Rectangle(x, y, Convert.ToInt32(125 * zoom), Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1)));
                    e.Graphics.DrawRectangle(cellBorder, x, y,
                   Convert.ToInt32(125 * zoom),
                   Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1)); //first row height
                    e.Graphics.DrawString(lstCaption[j], new System.Drawing.Font("Arial", 10.5f * zoom),
                   System.Drawing.Brushes.Black, new RectangleF(x, y, Convert.ToInt32(125 * zoom), Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1)), format);
                    x = x + Convert.ToInt32(125 * zoom);

                }
            }
            // Row height is (Height - 200) * 0.033 * zoom1. With a margin height of 900 and zoom1
            // of 0.2, that is 700 * 0.033 * 0.2 = 4.62, rounded to 5.
            y += Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1);


            //for rest of the rows
            while (i < lstSMVTable.Count)
            {
                // Once y has passed the margin height the page ends, and i is left on the
                // unprinted row. The x and y set here are locals that the next call replaces.
                if (y > e.MarginBounds.Height)
                {
                    y = 100;
                    x = 100;
                    e.HasMorePages = true;
                    return;
                }
                List<string> rows = GetRowDataToPrint(lstSMVTable[i]);

                for (int j = 0; j < lstCaption.Count; j++)
                {

                    if (j == 0)
                    {
                        // Data rows start at x = 100, while the header row starts at
                        // MarginBounds.X.
                        x = 100;
                        e.Graphics.DrawRectangle(cellBorder, x, y,
                        Convert.ToInt32(200 * zoom), //first rowWidth
                        Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1)); //first row height
                        e.Graphics.DrawString(rows[j], new System.Drawing.Font("Arial", 10.5f * zoom),
                        System.Drawing.Brushes.Black, new RectangleF(x, y,
                        Convert.ToInt32(200 * zoom),//first Width
                        Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1)), //first row height 
                        format);
                        x = x + Convert.ToInt32(200 * zoom);
                    }
                    else
                    {
                        e.Graphics.DrawRectangle(cellBorder, x, y,
                        Convert.ToInt32(125 * zoom),
                        Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1));
                        e.Graphics.DrawString(rows[j], new System.Drawing.Font("Arial", 10.5f * zoom),
                        System.Drawing.Brushes.Black, new RectangleF(x, y,
                        Convert.ToInt32(125 * zoom),
                        Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1)), format);
                        x = x + Convert.ToInt32(125 * zoom);
                    }
                }
                //Here increment
                i++;
                y += Convert.ToInt32((e.MarginBounds.Height - 200) * 0.033 * zoom1);

            }

        }
        /// <summary>
        /// Returns the 26 values in the same order as the print captions and the CSV header.
        /// </summary>
        private List<string> GetRowDataToPrint(SMVHistoryLogTable logTable)
        {
            return new List<string>()
            {
                logTable.DateTime  ,
                logTable.SMVResult ,
                logTable.LPOStiffness  ,
                logTable.RPOStiffness ,
                logTable.LPOMass ,
                logTable.RPOMass  ,
                logTable.Damping  ,
                logTable.DRVMa  ,
                logTable.DeltaT  ,
                logTable.Temperature  ,
                logTable.Density  ,
                logTable.LPOAmplitude  ,
                logTable.RPOAmplitude  ,
                logTable.DRVFreq ,
                logTable.LPOExpo  ,
                logTable.RPOExpo  ,
                logTable.LPOConf  ,
                logTable.RPOConf  ,
                logTable.LPOFlex  ,
                logTable.RPOFlex  ,
                logTable.AbortCode  ,
                logTable.AbortStatus  ,
                logTable.LPOPF  ,
                logTable.RPOPF  ,
                logTable.SensorSN  ,
                logTable.SensorTemp 
            };
        }

        /// <summary>
        /// An empty path means the dialog was cancelled, and nothing is written.
        /// </summary>
        private void btnSMVHistorySave_Click(object sender, RoutedEventArgs e)
        {
            string filePath = GetSaveFilePath();
            if (!string.IsNullOrEmpty(filePath))
            {
                SaveSelectedDatatoCSV(filePath);
            }
        }

        /// <summary>
        /// Overwrites the file with a localized header line and one line per selected row, encoded
        /// as ISO-8859-1. Values are joined by commas exactly as they are.
        /// </summary>
        private void SaveSelectedDatatoCSV(string filePath)
        {
            List<SMVHistoryLogTable> lstSMVTable = GetSelectedData();
            using (StreamWriter csvWriter = new StreamWriter(filePath, false, System.Text.Encoding.GetEncoding("iso-8859-1")))
            {

                string SMVHistorycolumns = Context.ResourceProvider.GetString("DateTime") + "," +
                      Context.ResourceProvider.GetString("Result") + "," +
                       Context.ResourceProvider.GetString("LPOStiff") + "," +
                       Context.ResourceProvider.GetString("RPOStiff") + "," +
                       Context.ResourceProvider.GetString("LPOMass") + "," +
                       Context.ResourceProvider.GetString("RPOMass") + "," +
                       Context.ResourceProvider.GetString("Damping") + "," +
                       Context.ResourceProvider.GetString("DrvmA") + "," +
                       Context.ResourceProvider.GetString("DeltaT") + "," +
                       Context.ResourceProvider.GetString("Temperature") + "," +
                       Context.ResourceProvider.GetString("Density") + "," +
                       Context.ResourceProvider.GetString("LPOAmp") + "," +
                       Context.ResourceProvider.GetString("RPOAmp") + "," +
                       Context.ResourceProvider.GetString("DrvFreq") + "," +
                       Context.ResourceProvider.GetString("LPOExp") + "," +
                       Context.ResourceProvider.GetString("RPOExp") + "," +
                       Context.ResourceProvider.GetString("LPOConf") + "," +
                       Context.ResourceProvider.GetString("RPOConf") + "," +
                       Context.ResourceProvider.GetString("LPOFlex") + "," +
                       Context.ResourceProvider.GetString("RPOFlex") + "," +
                       Context.ResourceProvider.GetString("AbortCode") + "," +
                       Context.ResourceProvider.GetString("AbortStatus") + "," +
                       Context.ResourceProvider.GetString("LPOPF") + "," +
                       Context.ResourceProvider.GetString("RPOPF") + "," +
                       Context.ResourceProvider.GetString("SensorSN") + "," +
                       Context.ResourceProvider.GetString("SensorTP");
                csvWriter.WriteLine(SMVHistorycolumns);

                for (int i = 0; i < lstSMVTable.Count; i++)
                {
                    csvWriter.WriteLine(ParseDataToCSV(lstSMVTable[i]));
                }
            }
        }

        /// <summary>
        /// Placeholders 0 to 25 map to the same 26 fields, in the same order as the header in
        /// SaveSelectedDatatoCSV.
        /// </summary>
        private string ParseDataToCSV(SMVHistoryLogTable logTable)
        {
            return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8}" +
                        ",{9},{10},{11},{12},{13},{14},{15},{16},{17},{18}" +
                        ",{19},{20},{21},{22},{23},{24},{25}", logTable.DateTime, logTable.SMVResult, logTable.LPOStiffness, logTable.RPOStiffness, logTable.LPOMass, logTable.RPOMass, logTable.Damping, logTable.DRVMa, logTable.DeltaT
                        , logTable.Temperature, logTable.Density, logTable.LPOAmplitude, logTable.RPOAmplitude, logTable.DRVFreq, logTable.LPOExpo, logTable.RPOExpo, logTable.LPOConf, logTable.RPOConf, logTable.LPOFlex,
                        logTable.RPOFlex, logTable.AbortCode, logTable.AbortStatus, logTable.LPOPF, logTable.RPOPF, logTable.SensorSN, logTable.SensorTemp);
        }
        /// <summary>
        /// Returns the chosen path, or an empty string on cancel. The dialog's starting folder
        /// comes from ProLinkSettings for this widget, and the chosen path is stored back there. A
        /// failure to append the extension is logged, and the path is returned as chosen.
        /// </summary>
        private string GetSaveFilePath()
        {
            string filepath = string.Empty;

            var dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.DefaultExt = "pcfg";
            dialog.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
            dialog.RestoreDirectory = true;
            dialog.Title = "Save As";
            dialog = ProLinkSettings.CreateOrSaveDialogPath(dialog, DeviceWidget.Name, null) as System.Windows.Forms.SaveFileDialog;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                filepath = dialog.FileName.ToString();
                //to create custom dialog path .. call this function 
                ProLinkSettings.DialogPathUpdate(DeviceWidget.Name, filepath);

                string fileExtension = Path.GetExtension(filepath);
                try
                {
                    FileHelper.AppendFileExtension(fileExtension, ref filepath);
                }
                catch (Exception ex)
                {
                    log.Error(@"Unable to Append File Extension during SMVHistory screen Screen.", ex);
                }
            }
            // The process's current directory is set back to the application path whether or not a
            // file was chosen.
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            dialog.Dispose();

            return filepath;
        }        
        /// <summary>
        /// Maps each selected grid row to its parsed record by looking up DateandTime.ToString() in
        /// SMVHistoryParsedValues, keeping the selection order. A missing key still adds the
        /// default value that TryGetValue leaves.
        /// </summary>
        private List<SMVHistoryLogTable> GetSelectedData()
        {
            List<SMVHistoryLogTable> lstSelectedSMVTable = new List<SMVHistoryLogTable>();
            SMVHistoryLogTable smvTable;
            for (int i = 0; i < grdSMVHistory.SelectedItems.Count; i++)
            {
                var selectedData = grdSMVHistory.SelectedItems[i] as SMVHistoryLog;
                System.DateTime dt = selectedData.DateandTime;
                dt = Convert.ToDateTime(dt.ToString());
                var convertedString = dt.ToString();
                _MCSMVHistoryViewModel.SMVHistoryParsedValues.TryGetValue(selectedData.DateandTime.ToString(), out smvTable);
                //Add to list
                lstSelectedSMVTable.Add(smvTable);
            }
            return lstSelectedSMVTable;
        }
        /// <summary>
        /// Empty filter text lets every row through. Otherwise a row matches when the text appears,
        /// ignoring case, in its date formatted as M/d/yyyy h:mm:ss tt, or in its Result. The '/'
        /// in that format becomes the culture's date separator, so a '-' separator is turned back
        /// into '/'.
        /// </summary>
        private bool UserFilter(object item)
        {
            bool returnVal = false;
            if (String.IsNullOrEmpty(txtFilter.Text))
                return true;

            returnVal = (((item as SMVHistoryLog).DateandTime.ToString("M/d/yyyy h:mm:ss tt").Replace("-", "/")).IndexOf(txtFilter.Text,
            StringComparison.OrdinalIgnoreCase) >= 0) || (((item as SMVHistoryLog).Result).IndexOf(txtFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0);
            return returnVal;
        }

        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-evaluates UserFilter for every row on each text change.
            CollectionViewSource.GetDefaultView(grdSMVHistory.ItemsSource).Refresh();
        }
        /// <summary>
        /// Print and save are enabled only while at least one row is selected.
        /// </summary>
        private void grdSMVHistory_SelectedCellsChanged(object sender, Microsoft.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            if (grdSMVHistory.SelectedItems.Count > 0)
            {
                btnSMVHistoryPrint.IsEnabled = true;
                btnSMVHistorySave.IsEnabled = true;
            }
            else
            {
                btnSMVHistoryPrint.IsEnabled = false;
                btnSMVHistorySave.IsEnabled = false;
            }
        }
        #endregion
    }
}
