using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ProLink.Controls;
using ProLink.MessageBox;
using ProLink.Core;
using System.Windows.Documents;
using NLog;
using ProLink.Core.Util;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Threading;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for HistoryMeterStatus.xaml
    /// </summary>
    public partial class HistoryMeterStatus :ProLinkWidgetControl, IMVGraphPage
    {
        #region Delegetes
        public delegate void UpdatedataSourceDelegate();
        #endregion
        #region Private members

        Logger log = LogManager.GetCurrentClassLogger();
        private HistoryMeterStatusViewModel _HistoryMeterStatusModel = null;
        private bool IsAscending;
        private string SortbyHeader;
        bool CheckSort = true;
        System.Drawing.Image image;
        bool CurrentSortValue = true;
        #endregion
     
        public HistoryMeterStatus()
        {
            InitializeComponent();
            // Loaded fires again each time the control re-enters the visual tree, and each time it
            // rebuilds the view model.
            this.Loaded += this.HistoryMeterStatus_Loaded;
        }
        /// <summary>
        /// Initialize.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();            
            ApplyLabels();
            InitializeInProgressAnimation();
        
            // Pass resource provider to converters
            SomePropertyToTextDecorationsConverter converter = this.FindResource("SomePropertyToTextDecorationsConverter") as SomePropertyToTextDecorationsConverter;
            if (converter != null)
            {
                converter.ResourceProvider = this.Context.ResourceProvider;
            }
            NameToBrushConverter nameconverter = this.FindResource("NameToBrushConverter") as NameToBrushConverter;
            if (nameconverter != null)
            {
                nameconverter.ResourceProvider = this.Context.ResourceProvider;
            }
        }

        /// <summary>
        /// Handles the Loaded event of the HistoryMeterStatus control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void HistoryMeterStatus_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeHistoryStatusModel();
            this.btnExportData.IsEnabled = true;
            // The report stays unavailable until a single qualifying row is selected.
            this.btnShowReport.IsEnabled = false;

        }

        /// <summary>
        /// Initializes the history status model.
        /// </summary>
        public void InitializeHistoryStatusModel()
        {
            // The sort flag is carried from the model being replaced into the new one. On the
            // first build there is no previous model, so it starts false.
            if (_HistoryMeterStatusModel != null)
            {
                CurrentSortValue = _HistoryMeterStatusModel.IsSort;
            }
            else {
                CurrentSortValue = false;
            }
           
            // A new view model is built on every call, from Loaded and from sync completion, and
            // becomes the DataContext.
            _HistoryMeterStatusModel = new HistoryMeterStatusViewModel(this.Context.Device, this.DeviceWidget, this);
            if (_HistoryMeterStatusModel == null)
            {
                return;
            }
            _HistoryMeterStatusModel.IsSort = CurrentSortValue;


            this.DataContext = _HistoryMeterStatusModel;
        }

        /// <summary>
        /// add Labels
        /// </summary>

        public void ApplyLabels()
        {
           // These headers are also the texts that Sortby and ShowHyperLinkPopUp compare against.
           HistoryMeterLbl.Text = Context.ResourceProvider.GetString("HistoryMeterLbl");
           this.RunNumber.Header = Context.ResourceProvider.GetString("RunNumber");
           this.DateTime.Header = Context.ResourceProvider.GetString("AlertDateTime");
           this.Result.Header = Context.ResourceProvider.GetString("Result");
           this.Reason.Header = Context.ResourceProvider.GetString("Reason");
           this.Note.Text = Context.ResourceProvider.GetString("SMVHostResultLbl");
           this.TxtStatus.Text = Context.ResourceProvider.GetString("MeterStatusHistoryLoading");
           this.NoSMVRan.Text = Context.ResourceProvider.GetString("NoSMVRan");
           this.btnShowReport.Content = Context.ResourceProvider.GetString("SMVReport");
           this.btnExportData.Content = Context.ResourceProvider.GetString("ExportDatatoCSVFile");
           this.btnShowReport.ToolTip = Context.ResourceProvider.GetString("MCReportDesc");
        }
        /// <summary>
        /// A missing or unreadable image is logged, and the page works without the animation.
        /// </summary>
        private void InitializeInProgressAnimation()
        {
            try
            {
                image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath("Images\\LoadingAlerts.gif"));
                if (image != null)
                {
                    this.ImgProgress.LoadImage((System.Drawing.Bitmap)image);
                }
            }
            catch (Exception ex)
            {
                log.Error("HistoryMeterStatus::Exception Captured", ex);
            }
        }

        /// <summary>
        /// Updates the data source.
        /// </summary>
        internal void UpdateDataSource()
        {
            // Callers may be on a worker thread. The off-thread branch re-enters through a
            // synchronous Invoke, so the caller waits for the UI update.
            if (Dispatcher.CheckAccess())
            {

                try
                {
                    // Expects the view model to exist already; InitializeHistoryStatusModel sets
                    // it on Loaded.
                    if (_HistoryMeterStatusModel.lstHistoryLog != null && _HistoryMeterStatusModel.lstHistoryLog.Count > 0)
                    {
                        // Defaults the remembered header only when no column has been clicked yet.
                        if (SortbyHeader == null)
                        {
                            this.SortbyHeader = "RunNumber";
                        }
                        // Assigning the same list instance again would not raise a change, so the
                        // source is cleared first to force the grid to rebind to the current
                        // contents.
                        this.grdMeterHistory.ItemsSource = null;
                        log.Info("HistoryMeterStatus :: Before Item Source History Meter Status History log count" + this._HistoryMeterStatusModel.lstHistoryLog.Count);
                        this.grdMeterHistory.ItemsSource = _HistoryMeterStatusModel.lstHistoryLog;
                        grdMeterHistory.Items.Refresh();

                        log.Info("HistoryMeterStatus :: After Item Source History Meter Status History log count" + this._HistoryMeterStatusModel.lstHistoryLog.Count);

                        this.ImgProgress.Visibility = TxtStatus.Visibility = Visibility.Hidden;
                        this.HistoryMeterLbl.Visibility = this.grdMeterHistory.Visibility = this.Note.Visibility = this.btnShowReport.Visibility = this.btnExportData.Visibility = System.Windows.Visibility.Visible;
                        this.NoSMVRan.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        // An empty or missing list shows the no-runs text. The grid and buttons
                        // keep their current visibility.
                        this.ImgProgress.Visibility = TxtStatus.Visibility = Visibility.Hidden;
                        this.NoSMVRan.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("HistoryMeterStatus::Exception Captured", ex);
                }
            }
            else
            {
                //Redirect to main thread if called from worker thread
                Dispatcher.Invoke(DispatcherPriority.Normal, new UpdatedataSourceDelegate(this.UpdateDataSource));
            }
        }

        public void ShowHyperLinkPopUp()

        {
            HistoryStatusTable selectedABortText = (HistoryStatusTable)this.grdMeterHistory.SelectedItem;
            string abortReason = string.Empty;
            // A message appears only when one row is selected, its Reason is an exact key in the
            // abort dictionary, and the current cell lies in the column whose header equals the
            // localized "Reason" text.
            if (selectedABortText != null && this._HistoryMeterStatusModel != null && this._HistoryMeterStatusModel.HistoryAbortDictionary.Count > 0 && this._HistoryMeterStatusModel.HistoryAbortDictionary.ContainsKey(selectedABortText.Reason))
            {
                if ((this.grdMeterHistory.CurrentCell.Column) != null)
                {
                    if ((this.grdMeterHistory.CurrentCell.Column).Header.ToString() == Context.ResourceProvider.GetString("Reason"))
                    {
                        ProlinkMessageBox.Show(this._HistoryMeterStatusModel.HistoryAbortDictionary[selectedABortText.Reason], Context.ResourceProvider.GetString("PLIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    }

                }
            }



        }



        /// <summary>
        /// Handles the SelectionChanged event of the grdMeterHistory control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void grdMeterHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           // Deferred until the current input and selection processing finishes, so
           // ShowHyperLinkPopUp reads the grid's CurrentCell after the click has been applied.
           Dispatcher.BeginInvoke(new Action(ShowHyperLinkPopUp));
        }

        /// <summary>
        /// Handles the Click event of the btnShowReport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnShowReport_Click(object sender, RoutedEventArgs e)
        {
            MVReportUseCaseLauncher launcher = new MVReportUseCaseLauncher();
            HistoryStatusTable selectedLog = (HistoryStatusTable)this.grdMeterHistory.SelectedItem;
            // With no selection, run number 0 and DateTime's default value are passed to the
            // launcher.
            int RunNumber = 0;
            DateTime datetime = new DateTime();
            if (selectedLog != null)
            {
                RunNumber = selectedLog.RunNumber;
                 datetime = selectedLog.DateTime;
            }
            launcher.LaunchHistory(Context, Container, RunNumber, datetime);
        }

        /// <summary>
        /// Handles the SelectedCellsChanged event of the grdMeterHistory control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectedCellsChangedEventArgs"/> instance containing the event data.</param>
        private void grdMeterHistory_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Show report button is deactivated when multiple rows are selected.
            if (this.grdMeterHistory.SelectedItems.Count == 1)
            {
                object obj = this.grdMeterHistory.SelectedItem;
                if (obj != null)
                {
                    HistoryStatusTable selectedLog = (HistoryStatusTable)obj;
                    if (selectedLog != null)
                    {
                        // Substring match against localized result texts. Only these reasons can
                        // enable the report. MCError and ManualAbort are shown as plain text by
                        // the converters, but they are not in this list, so the report stays
                        // disabled for them.
                        if (selectedLog.Reason.Contains(this.Context.ResourceProvider.GetString("SMVPassResult"))|| selectedLog.Reason.Contains(this.Context.ResourceProvider.GetString("Unknown"))|| selectedLog.Reason.Contains(this.Context.ResourceProvider.GetString("FaileBit6"))|| selectedLog.Reason.Contains(this.Context.ResourceProvider.GetString("FaileBit7"))|| selectedLog.Reason.Contains(this.Context.ResourceProvider.GetString("FaileBit8"))|| selectedLog.Reason.Contains(this.Context.ResourceProvider.GetString("FaileBit9"))|| selectedLog.Reason.Contains(this.Context.ResourceProvider.GetString("FaileBit10"))|| selectedLog.Reason.Contains(this.Context.ResourceProvider.GetString("FaileBit11"))|| selectedLog.Reason.Contains(this.Context.ResourceProvider.GetString("FaileBit12")))
                        {
                            // A matching reason is not enough; the row must also have a stored
                            // report.
                            if (selectedLog.IsReportExist)
                            {
                                this.btnShowReport.IsEnabled = true;
                                 this.btnExportData.IsEnabled = true;
                                return;
                            }
                        }
                    
                        this.btnShowReport.IsEnabled = false;
                        this.btnExportData.IsEnabled = true;
                    }
                    else
                    {
                        this.btnShowReport.IsEnabled = false;
                    }
                }
                else
                {
                    this.btnShowReport.IsEnabled = false;
                }
            }
            // With zero or multiple rows selected the report button is disabled.
            if (this.grdMeterHistory.SelectedItems.Count != 1)
            {
                this.btnShowReport.IsEnabled = false;
            }
        }

        /// <summary>
        /// Handles the Click event of the btnExportData control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnExportData_Click(object sender, RoutedEventArgs e)
        {
            

            MVDeviceData mvData = new MVDeviceData(this.Context.Device);
            // Captured before the export replaces the note text, so it can be handed back when the
            // export ends.
            string value = Note.Text;
            MVTestResult mvresult = new MVTestResult(Container, Context.Device, mvData,false);
            // The export runs on this thread between the two state changes. The button is
            // re-enabled only after it returns. If it throws, the second call is skipped and the
            // button stays disabled.
            SetPageButtonsState(false, string.Empty, "ExportToCSVProgressMessage");
            mvresult.btnExportToCSV_Click(sender, e);
            SetPageButtonsState(true, value, string.Empty);
        }

        /// <summary>
        ///  Set Export button state
        /// </summary>
        /// <param name="value"></param>
        /// <param name="message1"></param>
        /// <param name="message2"></param>
        public void SetPageButtonsState(bool value, string message1, string message2)
        {
            Dispatcher.Invoke(new Action(() =>
            {btnExportData.IsEnabled = value;
            Note.Text = Context.ResourceProvider.GetString(message1);
            ExportMVDataStatus.Text = Context.ResourceProvider.GetString(message2);
            }));
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="isDisposable">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Only released on managed disposal. The field is cleared so a repeated Dispose
                // does nothing.
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
            }
            base.Dispose(isDisposable);
        }

        /// <summary>
        /// Handles the MouseDown event of the grdMeterHistory control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void grdMeterHistory_MouseDown(object sender, MouseButtonEventArgs e)
        {
                // Called directly as well, so clicking a row that is already selected can still
                // show the abort explanation.
                ShowHyperLinkPopUp();
        }

        /// <summary>
        /// Show Status
        /// </summary>
        /// <param name="isSyncCompleted"></param>
        /// <param name="current"></param>
        /// <param name="total"></param>
        #region ShowStatus
        public void ShowStatus(bool isSyncCompleted, int current, int total)
        {
            // current is zero-based. With current 0 and total 5, the format receives 1 and 5.
            if (txtmsg.Dispatcher.CheckAccess())
            {
                // Out-of-range progress clears the text and returns without changing the panel's
                // visibility or IsStopSync.
                if (current > total)
                {
                    txtmsg.Text = "";
                    return;
                }

                StatusMsg.Visibility = System.Windows.Visibility.Visible;
                string resourceValue = Context.ResourceProvider.GetString("IDS_FCFV_THREAD_MSG");
                txtmsg.Text = string.Format(resourceValue, (current + 1), total);

                // Cleared on every progress report and set again only on the completion call,
                // which also rebuilds the model so the page reloads the device data.
                Context.Device.IsStopSync = false;

                if (isSyncCompleted == true)
                {
                    Context.Device.IsStopSync = true;


                    InitializeHistoryStatusModel();

                    StatusMsg.Visibility = System.Windows.Visibility.Hidden;
                    txtmsg.Text = "";
                    return;
                }
            }
            else
            {
                // Synchronous, so the reporting thread blocks until the UI has applied this
                // update.
                txtmsg.Dispatcher.Invoke(DispatcherPriority.Normal, new ShowSyncStatusDelegete(ShowStatus), isSyncCompleted, current, total);
            }
        }
        delegate void ShowSyncStatusDelegete(bool isSyncCompleted, int current, int total);
        #endregion

        /// <summary>
        /// Sortbies the specified header.
        /// </summary>
        /// <param name="header">The header.</param>
        private void Sortby(string header)
        {
            if (this._HistoryMeterStatusModel.lstHistoryLog.Count > 0)
            {
                if (header != null)
                {
                    try
                    {
                        // Headers are the localized texts set in ApplyLabels; they are mapped to
                        // these literals first. Any other text, including the default
                        // "RunNumber", sorts by run number.
                        if (header == Context.ResourceProvider.GetString("AlertDateTime"))
                        {
                            header = "Date/Time";
                        }
                        else if (header == Context.ResourceProvider.GetString("Reason"))
                        {
                            header = "Reason";
                        }
                        else if (header == Context.ResourceProvider.GetString("Result"))
                        {
                            header = "Result";
                        }
                        switch (header)
                        {
                            case "Date/Time":
                                _HistoryMeterStatusModel.sorted = IsAscending ?
                                 _HistoryMeterStatusModel.lstHistoryLog.OrderBy(o => o.DateTime).ToList() :
                                 _HistoryMeterStatusModel.lstHistoryLog.OrderByDescending(o => o.DateTime).ToList();
                                break;
                            case "Reason":
                                _HistoryMeterStatusModel.sorted = IsAscending ?
                               _HistoryMeterStatusModel.lstHistoryLog.OrderBy(o => o.Reason).ToList() :
                               _HistoryMeterStatusModel.lstHistoryLog.OrderByDescending(o => o.Reason).ToList();
                                break;
                            case "Result":
                                _HistoryMeterStatusModel.sorted = IsAscending ?
                              _HistoryMeterStatusModel.lstHistoryLog.OrderBy(o => o.SMVResult).ToList() :
                              _HistoryMeterStatusModel.lstHistoryLog.OrderByDescending(o => o.SMVResult).ToList();
                                break;
                            default:
                                _HistoryMeterStatusModel.sorted = IsAscending ?
                              _HistoryMeterStatusModel.lstHistoryLog.OrderBy(o => o.RunNumber).ToList() :
                              _HistoryMeterStatusModel.lstHistoryLog.OrderByDescending(o => o.RunNumber).ToList();

                                break;




                        }
                        // Only logs a mismatch for diagnosis. The sorted list is bound whatever
                        // the counts are.
                        if (_HistoryMeterStatusModel.sorted.Count!=_HistoryMeterStatusModel.lstHistoryLog.Count)
                        {
                            log.Info("Sorted Count="+ _HistoryMeterStatusModel.sorted.Count + "History Count="+_HistoryMeterStatusModel.lstHistoryLog.Count + header);
                        }
                        this.grdMeterHistory.ItemsSource = null;
                        log.Info("HistoryMeterStatus :: Before Item Source History Meter Status History log count" + this._HistoryMeterStatusModel.lstHistoryLog.Count);
                        // The grid now shows the separate sorted list while lstHistoryLog keeps
                        // its original order. A later UpdateDataSource rebinds to lstHistoryLog
                        // and drops this ordering.
                        this.grdMeterHistory.ItemsSource = _HistoryMeterStatusModel.sorted;
                        grdMeterHistory.Items.Refresh();
                    }
                    catch (Exception c)
                    {
                        log.Error("MeterStatusHistory::Exception", c);
                    }

                }
            }
        }
        /// <summary>
        /// Runs for every header click. The grid's own sort is suppressed through e.Handled, so
        /// rows are ordered only by replacing ItemsSource in Sortby, and the column's sort arrow is
        /// never set.
        /// </summary>
        private void grdMeterHistory_Sorting(object sender, DataGridSortingEventArgs e)
        {
            try
            {

                SortbyHeader = e.Column.Header.ToString();
                // One direction flag is shared by all columns and flips on every click, whichever
                // column is clicked. The first click sorts ascending. Clicking Reason and then
                // Result gives Reason ascending, then Result descending.
                if (IsAscending)
                {
                    IsAscending = false;
                }
                else
                {
                    IsAscending = true;
                }
                Sortby(SortbyHeader);
                e.Handled = true;
                // CheckSort alternates independently of the column, so IsSort receives true,
                // false, true and so on. After an odd number of clicks on this page it is true.
                if (CheckSort == true)
                {
                    _HistoryMeterStatusModel.IsSort = CheckSort;
                    CheckSort = false;
                }
                else
                {
                    _HistoryMeterStatusModel.IsSort = CheckSort;
                    CheckSort = true;
                }
            }
            catch (Exception c)
            {
                log.Error("Exception Captured", c);
            }
        }
    }
        #region Changed Blue hyperlink to Black if pass only.
    /// <summary>
    /// SomePropertyToTextDecorationsConverter class
    /// </summary>
    public class SomePropertyToTextDecorationsConverter : IValueConverter
    {
        public ProLink.Core.IResourceProvider ResourceProvider { get; set; }
        ///method which determines the display condition of hyper link lable
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With no text, or before Initialize supplies the provider, no decoration is returned.
            // Reasons matching the list below are plain text; all others are underlined to mark
            // them as clickable.
            string text = value as string;
            if (!string.IsNullOrEmpty(text) && ResourceProvider != null)
            {
                if (text.Contains(ResourceProvider.GetString("SMVPassResult")) || text.Contains(ResourceProvider.GetString("Unknown")) || text.Contains(ResourceProvider.GetString("FaileBit6")) || text.Contains(ResourceProvider.GetString("FaileBit7")) || text.Contains(ResourceProvider.GetString("FaileBit8")) || text.Contains(ResourceProvider.GetString("FaileBit9")) || text.Contains(ResourceProvider.GetString("FaileBit10")) || text.Contains(ResourceProvider.GetString("FaileBit11")) || text.Contains(ResourceProvider.GetString("FaileBit12")) || text.Contains(ResourceProvider.GetString("MCError")) || text.Contains(ResourceProvider.GetString("ManualAbort")))
                {
                    return new TextDecorationCollection();
                }
                else
                {
                    return TextDecorations.Underline;
                }
            }
            return new TextDecorationCollection();
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
        #endregion

        #region Changed Blue hyperlink to Black if pass only.
    /// <summary>
    /// NameToBrushConverter class
    /// </summary>
    public class NameToBrushConverter : IValueConverter
    {
        public ProLink.Core.IResourceProvider ResourceProvider { get; set; }
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Matching reasons, empty text and a missing provider return UnsetValue, so the style
            // falls back to the default foreground. All other reasons are shown in blue.
            string text = value as string;
            if (!string.IsNullOrEmpty(text) && ResourceProvider != null)
            {
                if (text.Contains(ResourceProvider.GetString("SMVPassResult")) || text.Contains(ResourceProvider.GetString("Unknown")) || text.Contains(ResourceProvider.GetString("FaileBit6")) || text.Contains(ResourceProvider.GetString("FaileBit7")) || text.Contains(ResourceProvider.GetString("FaileBit8")) || text.Contains(ResourceProvider.GetString("FaileBit9")) || text.Contains(ResourceProvider.GetString("FaileBit10")) || text.Contains(ResourceProvider.GetString("FaileBit11")) || text.Contains(ResourceProvider.GetString("FaileBit12")) || text.Contains(ResourceProvider.GetString("MCError")) || text.Contains(ResourceProvider.GetString("ManualAbort")))
                {
                    return DependencyProperty.UnsetValue;
                }
                else
                {
                    return Brushes.Blue;
                }
            }
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
        #endregion
}
