/*
 * Hosts a WPF widget that lets a user pick device variables from a tree, set a logging interval
 * and an optional start and stop schedule, and then start or stop a logging session that a
 * LogSessionViewModel runs and writes to a CSV or delimited text file. Tree clicks keep two lists
 * in step: the _LogTemplates collection in the view model and the rows shown in the grid through
 * _ViewLogDataModel. Save copies the on-screen settings into LogSubSession, and Start, Stop and
 * the schedule triggers act on that saved state. The view model reports back through
 * UpdateSessionStatus and UpdateReadData, and both hop onto the UI dispatcher when called from
 * another thread. Settings can also be written to and read from an INI file, and a stopped session
 * can hand its log file to an external visualizer through a named pipe.
 */
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using NLog;
using ProLink.Controls.UserControls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.MessageBox;
using ProLink.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace ProLink.Controls
{
    public partial class LogSessionControl : ProLinkWidgetControl, ILogSesionControl
    {
        /// <summary>
        /// One logger per class, taken from NLog by the declaring type; every caught exception
        /// below is reported through it and otherwise swallowed.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// UpdateReadData uses this signature to re-invoke itself on the dispatcher thread when
        /// data arrives from a background reader.
        /// </summary>
        public delegate void UpdateReadDataDelegate(LogVariableCollection resultCollection, int noOfUpdate);
        /// <summary>
        /// UpdateSessionStatus uses this delegate to marshal a status change onto the dispatcher of
        /// lblLoggingState.
        /// </summary>
        private delegate void UpdateSessionStatusDelegete(LogSessionStatusCode status);

        /// <summary>
        /// Created in Initialize. Every handler below dereferences it, so none of them may run
        /// before Initialize.
        /// </summary>
        public LogSessionViewModel _ViewModel;
        /// <summary>
        /// Backs the grid of live values. Its rows must track _ViewModel._LogTemplates, and
        /// AddItemToDataTable and RemoveItemFromDataTable change both together.
        /// </summary>
        private LogDataViewModel _ViewLogDataModel = new LogDataViewModel();
        /// <summary>
        /// Only read in chkstopTime_changed, where it picks the branch that resets both pickers
        /// quietly when a stop time is already in the past. It starts false.
        /// </summary>
        private bool _IsStopLoadingFromDB = false;
        public bool IsCalledFromMainWindowClose = false;
        public bool IsControlDisabled = false;
        /// <summary>
        /// Last status applied by UpdateSessionStatus. EnableLoggingControls switches on it, and
        /// IsItSafeToClose and PrepareToClose treat SESSION_IN_INPROGRESS as "logging active".
        /// </summary>
        public LogSessionStatusCode _LoggingState = LogSessionStatusCode.SESSION_STATUS_NONE;
        /// <summary>
        /// File name shown in the overwrite prompt. GetOrCreateDirectoryPath, btnBrowse_Click and
        /// ImportSettingFormFile overwrite it; the default applies only until one of them runs.
        /// </summary>
        private string _FileName = "LogData.csv";
        /// <summary>
        /// Fixed en-US culture so the schedule times written to the INI file parse back the same
        /// way whatever the UI culture is when they are loaded.
        /// </summary>
        private CultureInfo _EnglishCultureInfo = new CultureInfo("en-US");
        /// <summary>
        /// Session start moment. OpenProcessVizWhenStopsLogging measures the elapsed time from it
        /// when deciding whether to ask before opening the log.
        /// </summary>
        private DateTime StartTime = System.DateTime.Now;
        private Guid _sessionID = Guid.Empty;
        /// <summary>
        /// Separator handed to the view model's file writer. Tab is the default and is also forced
        /// back whenever CSV is selected; the text format takes it from the Delimiter combo or from
        /// custom typed text.
        /// </summary>
        public String FileFormatDelimiter = "\t";
        /// <summary>
        /// Either "csv" or "txt". GetOrCreateDirectoryPath and btnBrowse_Click choose the file
        /// extension and dialog filter from it.
        /// </summary>
        public String FileFormatType = "csv";
        public const string hyphen = "-";
        /// <summary>
        /// Set only for device type code 24 in service-port, simulation or offline mode. Its
        /// ValueChanged event moves the sensor index combo, and LogSession_Unloaded detaches it.
        /// </summary>
        private IValueContainer SensorIndexValueContainer;
        /// <summary>
        /// One-shot timer that shows the data-logging notice once the device context is ready;
        /// popupTimer_Tick stops it after showing the notice or after finding it disabled.
        /// </summary>
        private DispatcherTimer popupTimer = null;
        /// <summary>
        /// Copied from the view model when the sensor index combo loads. When true, the sensor
        /// combo is enabled and disabled with the other controls and restored from INI files.
        /// </summary>
        private bool neptuneSP = false;
        /// <summary>
        /// Guards OpenProcessVizWhenStopsLogging so it runs once per stop. EnableLoggingControls
        /// clears it again when a session starts.
        /// </summary>
        private bool IsSessionStopped = false;
        /// <summary>
        /// Animated progress image loaded in Initialize. It is held so Dispose can release the GDI+
        /// resource.
        /// </summary>
        System.Drawing.Image image;
        /// <summary>
        /// True from SESSION_STARTED or SESSION_IN_INPROGRESS until a stop, an error or an invalid
        /// path. While true, SESSION_WAITING and SESSION_STATUS_NONE leave the progress display
        /// alone.
        /// </summary>
        private bool IsSessioninProgress = false;
        /// <summary>
        /// Cached "any tree variable checked" answer filled by isProcessVariableSelected. That
        /// method only ever sets it to true, so it stays true until TreelistCheckBox_Click clears
        /// it.
        /// </summary>
        private bool IsTreeItemChecked = false;
        /// <summary>
        /// Text typed into the editable Delimiter combo. Txtfileformat_Checked falls back to it
        /// when no predefined item is selected.
        /// </summary>
        private string CustomDelimiter = String.Empty;
        /// <summary>
        /// Set by PrepareToClose. Close only tears the widget down while it is true, and
        /// EnableDisableControls shows no warning popup while it is true.
        /// </summary>
        private bool _isClose = false;       

        /// <summary>
        /// Builds the XAML tree and starts two dispatcher timers: a one-second clock for the
        /// current date and time labels, and the popup timer. Device-dependent setup waits for
        /// Initialize.
        /// </summary>
        public LogSessionControl()
        {
            InitializeComponent();
            var timer = new DispatcherTimer();
            timer.Tick += TimerOnTick;
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Start();
            popupTimer = new DispatcherTimer();
            // The interval is the gap between two consecutive DateTime.Now reads taken about ten
            // milliseconds apart, so the first tick follows almost at once.
            popupTimer.Interval = DateTime.Now.AddSeconds(0.01) - DateTime.Now;
            popupTimer.IsEnabled = true;
            popupTimer.Tick += popupTimer_Tick;
            this.txtloggingInterval.BorderBrush = new SolidColorBrush(Colors.Gray);
        }

        /// <summary>
        /// Sets both schedule pickers to the current moment. Initialize calls it before any
        /// schedule box can be checked.
        /// </summary>
        public void SetInitialDate()
        {
            DateTime timeDefault = DateTime.Now;
            string strTime = Convert.ToString(timeDefault);
            this.dtpStartTime.SelectedDateTime = timeDefault;
            this.dtpStopTime.SelectedDateTime = timeDefault;
        }

        /// <summary>
        /// Moves the sensor index combo to the index reported by the device container.
        /// Convert.ToInt16 accepts numeric values or numeric strings, so a value of 1 selects the
        /// second entry.
        /// </summary>
        private void SensorContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                cmboSensorIndex.SelectedIndex = Convert.ToInt16(args.Value);
            }
        }

        /// <summary>
        /// Runs every second on the UI thread and refreshes the clock labels in the current
        /// culture's long date and time formats.
        /// </summary>
        private void TimerOnTick(object sender, EventArgs args)
        {
            CurrentDate.Text = System.DateTime.Now.ToLongDateString();
            CurrentTime.Text = System.DateTime.Now.ToLongTimeString();
        }

        /// <summary>
        /// Wires the widget to its device after the base class has set Context. It creates and
        /// binds the view model, sets picker cultures and dates, loads the progress image,
        /// localizes the labels, and computes the log file path. It then re-adds already checked
        /// tree variables to the data table and sets each category's tri-state check from its
        /// children.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The view model needs both this control and the container, and it is bound to the
            // grid before any label or tree state is read from it.
            _ViewModel = new LogSessionViewModel(this, this.Container);
            _ViewModel.Initialize();
            grid.DataContext = _ViewModel;
            grdLogDataView.ItemsSource = _ViewLogDataModel.GetDataView();

            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.dtpStartTime.Culture = culture;
            this.dtpStopTime.Culture = culture;

            SetInitialDate();
            // Only device type code 24 gets the sensor index container and, further down, the
            // visible sensor index panel.
            if (((Device)Context.Device).Identity.DeviceTypeCode == 24)
            {
                if (Context.Device.IsFeatureEnabled("IsServicePort") || Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                {
                    SensorIndexValueContainer = Context.Device.GetOrCreateValueContainer("SensorIndexSP");
                    if (SensorIndexValueContainer != null)
                    {
                        SensorIndexValueContainer.ValueChanged += SensorContainer_ValueChanged;
                    }
                }
            }

            try
            {
                // A failure to find or decode the image is logged and skipped; in that case the
                // progress image simply stays unloaded.
                image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath("Images\\Animated_progress.gif"));
                if (image != null)
                {
                    imgProgress.LoadImage((Bitmap)image);
                    imgProgress.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred in Initialize", ex);
            }
            // Unloaded detaches the sensor-index handler so the device container does not keep
            // calling into an unloaded control.
            this.Unloaded += LogSession_Unloaded;
            // Index 1 of the time unit combo is the default unit; txtloggingInterval_KeyUp selects
            // it again when a zero interval is replaced.
            cmbTimeUnit.SelectedIndex = 1;
            btnStart.IsEnabled = false;
            btnStop.IsEnabled = false;
            // Starting flagged as disabled keeps UpdateSessionStatus from calling
            // EnableLoggingControls until EnableDisableControls clears this after a valid interval
            // and selection.
            IsControlDisabled = true;
            ApplyLabel();
            txtFilePath.Text = GetOrCreateDirectoryPath();

            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
            // ThreadExecutionState is started here and stopped in Close, so the two calls bracket
            // the life of the widget.
            ThreadExecutionState.ThreadExecutionStart();
            bool isItemSelected = false;
            int counter = 0;
            // Rebuilds the data table from saved check states and sets each category's tri-state
            // box. Example: 2 of 3 children checked gives null (indeterminate), 3 of 3 gives true,
            // 0 of 3 gives false; a category with no children matches 0 == 0 and becomes true.
            foreach (LogVariableViewModel category in _ViewModel.GroupCollection)
            {
                foreach (var pvItem in category.Children)
                {
                    if (pvItem.IsChecked == true)
                    {
                        counter++;
                        isItemSelected = true;
                        // Prefers the localized Label and falls back to the raw Name when the
                        // label is blank; AddItemToDataTable then passes either through the
                        // resource provider.
                        if (!string.IsNullOrWhiteSpace(pvItem.Label))
                        {
                            AddItemToDataTable(pvItem.Key, pvItem.Label);
                        }
                        else
                        {
                            AddItemToDataTable(pvItem.Key, pvItem.Name);
                        }
                    }
                }
                if (counter >= 1 && counter != category.Children.Count)
                {
                    category.IsChecked = null;
                }
                else if (counter == category.Children.Count)
                {
                    category.IsChecked = true;
                }
                else
                {
                    category.IsChecked = false;
                }
                // The counter is per category, so it is cleared before the next category is
                // scanned.
                counter = 0;
            }
            if (isItemSelected == true)
            {
                btnStart.IsEnabled = true;
            }
            if (((Device)Context.Device).Identity.DeviceTypeCode == 24)
            {
                stackSensorIndex.Visibility = System.Windows.Visibility.Visible;
            }

            // When the operator-logged-in feature is on, loading settings from file stays
            // disabled; UpdateSessionStatus restores the button on stop only while that feature is
            // off.
            if (Context != null && (Context.Device.IsFeatureEnabled("IsOperatorLoggedIn")))
            {
                btnLoadSetting.IsEnabled = false;
            }
            EnableDisableProcessViz();
        }

        /// <summary>
        /// Detaches the sensor-index handler added in Initialize; the null check covers devices
        /// that never created the container.
        /// </summary>
        private void LogSession_Unloaded(object sender, RoutedEventArgs e)
        {
            if (SensorIndexValueContainer != null)
            {
                SensorIndexValueContainer.ValueChanged -= SensorContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Shows the data logging information message once, from a timer tick, so that its repetition can be controlled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void popupTimer_Tick(object sender, EventArgs e)
        {
            // Until the device, its data source and identity are all available the tick returns
            // and the timer keeps firing, so the notice waits for the connection to be ready.
            if (Context == null || Context.Device == null || ((Device)Context.Device).DataSource == null || ((Device)Context.Device).Identity == null)
            {
                return;
            }
            // First pass: for a listed device type whose setting is "False" (user chose not to see
            // it again) the timer stops without a popup. Codes 75, 77, 80 and 81 fall through to
            // the second pass, and any other code returns with the timer still running.
            switch (((Device)Context.Device).Identity.DeviceTypeCode)
            {
                case 72: if (ProLinkSettings.DatalogMsg5700E == "False")
                    {
                        popupTimer.Stop();
                        return;
                    }
                    break;
                case 70: if (ProLinkSettings.DatalogMsg5700C == "False")
                    {
                        popupTimer.Stop();
                        return;
                    }
                    break;
                case 73: if (ProLinkSettings.DatalogMsg5700F == "False")
                    {
                        popupTimer.Stop();
                        return;
                    }
                    break;
                case 71: if (ProLinkSettings.DatalogMsg5700IS == "False")
                    {
                        popupTimer.Stop();
                        return;
                    }
                    break;
                case 74: if (ProLinkSettings.DatalogMsg5700P == "False")
                    {
                        popupTimer.Stop();
                        return;
                    }
                    break;
                case 78: if (ProLinkSettings.DatalogMsg1600E == "False")
                    {
                        popupTimer.Stop();
                        return;
                    }
                    break;
                case 76: if (ProLinkSettings.DatalogMsg4700 == "False")
                    {
                        popupTimer.Stop();
                        return;
                    }
                    break;
                case 79: if (ProLinkSettings.DatalogMsg1600E == "False")
                    {
                        popupTimer.Stop();
                        return;
                    }
                    break;
                case 82: if (ProLinkSettings.DatalogMsg4700 == "False")
                    {
                        popupTimer.Stop();
                        return;
                    }
                    break;
                case 75: break;
                case 77: break;
                case 80: break;
                case 81: break;
                default:
                    {
                        return;
                    }
            }
            // Second pass: a setting of "True" shows the notice through GetLogText and stops the
            // timer. A setting that is neither string, or codes 75, 77, 80 and 81, leave the timer
            // running so the check repeats on the next tick.
            switch (((Device)Context.Device).Identity.DeviceTypeCode)
            {
                case 72: if (ProLinkSettings.DatalogMsg5700E == "True")
                    {
                        GetLogText();
                        popupTimer.Stop();
                    }
                    break;
                case 70: if (ProLinkSettings.DatalogMsg5700C == "True")
                    {
                        GetLogText();
                        popupTimer.Stop();
                    }
                    break;
                case 73: if (ProLinkSettings.DatalogMsg5700F == "True")
                    {
                        GetLogText();
                        popupTimer.Stop();
                    }
                    break;
                case 71: if (ProLinkSettings.DatalogMsg5700IS == "True")
                    {
                        GetLogText();
                        popupTimer.Stop();
                    }
                    break;
                case 74: if (ProLinkSettings.DatalogMsg5700P == "True")
                    {
                        GetLogText();
                        popupTimer.Stop();
                    }
                    break;
                case 78: if (ProLinkSettings.DatalogMsg1600E == "True")
                    {
                        GetLogText();
                        popupTimer.Stop();
                    }
                    break;
                case 76: if (ProLinkSettings.DatalogMsg4700 == "True")
                    {
                        GetLogText();
                        popupTimer.Stop();
                    }
                    break;
                case 79: if (ProLinkSettings.DatalogMsg1600E == "True")
                    {
                        GetLogText();
                        popupTimer.Stop();
                    }
                    break;
                case 82: if (ProLinkSettings.DatalogMsg4700 == "True")
                    {
                        GetLogText();
                        popupTimer.Stop();
                    }
                    break;
                case 75: break;
                case 77: break;
                case 80: break;
                case 81: break;
            }
        }
        /// <summary>
        /// Shows a modal notice with a "don't show again" checkbox and stores the answer in the
        /// per-device-type setting. Codes 78 and 79 use the 1600 text, 76 and 82 the 4700 text, and
        /// every other code the 5700 text.
        /// </summary>
        private void GetLogText()
        {
            String msg = string.Empty;
            String checkboxMsg = string.Empty;
            switch (((Device)Context.Device).Identity.DeviceTypeCode)
            {
                case 78:
                case 79:
                    msg = Context.ResourceProvider.GetString("DataLogMsg1600");
                    break;
                case 76:
                case 82:
                    msg = Context.ResourceProvider.GetString("DataLogMsg4700");
                    break;
                default:
                    msg = Context.ResourceProvider.GetString("DataLogMsg5700");
                    break;
            }
            checkboxMsg = Context.ResourceProvider.GetString("DontShwMsg");
            ProlinkMsgCheckbox msgbox = new ProlinkMsgCheckbox(msg, checkboxMsg);
            msgbox.ShowDialog();
            // The checkbox result is read from a static property as the string "true". Checked
            // stores "False" so popupTimer_Tick stops early next time; otherwise "True" keeps the
            // notice enabled. Codes 78/79 share one setting, as do 76/82.
            if (ProlinkMsgCheckbox.Checkboxresult == "true")
            {
                switch (((Device)Context.Device).Identity.DeviceTypeCode)
                {
                    case 72: ProLinkSettings.DatalogMsg5700E = "False"; break;
                    case 70: ProLinkSettings.DatalogMsg5700C = "False"; break;
                    case 73: ProLinkSettings.DatalogMsg5700F = "False"; break;
                    case 71: ProLinkSettings.DatalogMsg5700IS = "False"; break;
                    case 74: ProLinkSettings.DatalogMsg5700P = "False"; break;
                    case 78:
                    case 79: ProLinkSettings.DatalogMsg1600E = "False"; break;
                    case 76:
                    case 82: ProLinkSettings.DatalogMsg4700 = "False"; break;
                    case 75: break;
                    case 77: break;
                    case 80: break;
                    case 81: break;
                }
            }
            else
            {
                switch (((Device)Context.Device).Identity.DeviceTypeCode)
                {
                    case 72: ProLinkSettings.DatalogMsg5700E = "True"; break;
                    case 70: ProLinkSettings.DatalogMsg5700C = "True"; break;
                    case 73: ProLinkSettings.DatalogMsg5700F = "True"; break;
                    case 71: ProLinkSettings.DatalogMsg5700IS = "True"; break;
                    case 74: ProLinkSettings.DatalogMsg5700P = "True"; break;
                    case 78:
                    case 79: ProLinkSettings.DatalogMsg1600E = "True"; break;
                    case 76:
                    case 82: ProLinkSettings.DatalogMsg4700 = "True"; break;
                    case 75: break;
                    case 77: break;
                    case 80: break;
                    case 81: break;
                }
            }
        }

        /// <summary>
        /// On a language change it re-localizes the fixed labels, every category and variable label
        /// in the tree, and the grid label of each checked variable, so the data table and
        /// templates show the new language.
        /// </summary>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabel();
            foreach (LogVariableViewModel category in treeSelect.ItemsSource as ObservableCollection<LogVariableViewModel>)
            {
                category.Label = Context.ResourceProvider.GetString(category.Key);
                foreach (var pvItem in category.Children)
                {
                    // Variable labels are looked up again through the device configuration by key,
                    // so each child key must resolve to a data item definition there.
                    DataItemDefinition dataItemDefinition = ((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(pvItem.Key);
                    pvItem.Label = Context.ResourceProvider.GetString(dataItemDefinition.Label);
                    if (pvItem.IsChecked == true)
                    {
                        RefreshIteminDatatableonLangChanged(pvItem.Key, pvItem.Label);
                    }
                }
            }
        }

        /// <summary>
        /// Fills every fixed caption from the resource provider. Initialize and
        /// ResourceProvider_LanguageChanged call it, so a new caption must be added here to follow
        /// language changes.
        /// </summary>
        private void ApplyLabel()
        {
            ProcessVizText.Text = Context.ResourceProvider.GetString("OpenProcessVizForDataLog");

            TextFileDelimiterText.Text = Context.ResourceProvider.GetString("TextFileDelimiterText");
            Txtfileformat.Content = Context.ResourceProvider.GetString("txtFormat");
            CSVfileformat.Content = Context.ResourceProvider.GetString("csvFormat");
            FileType.Text = Context.ResourceProvider.GetString("FileType");
            btnStart.Content = Context.ResourceProvider.GetString("StartLog");
            btnStop.Content = Context.ResourceProvider.GetString("StopLog");
            btnClose.Content = Context.ResourceProvider.GetString("CloseLog");
            GrpLogSettings.Header = Context.ResourceProvider.GetString("logSettings");
            chkLogErrorStatus.Content = Context.ResourceProvider.GetString("StatusError");
            txtblock3.Text = Context.ResourceProvider.GetString("LogInterval");
            txtblock4.Text = Context.ResourceProvider.GetString("From");
            txtblock5.Text = Context.ResourceProvider.GetString("To");
            txtblock6.Text = Context.ResourceProvider.GetString("DataNote");
            Date.Text = Context.ResourceProvider.GetString("Date");
            Time.Text = Context.ResourceProvider.GetString("Time");

            GrpTimer.Header = Context.ResourceProvider.GetString("LogTimer");
            DateTimetxtblock.Text = Context.ResourceProvider.GetString("CurrentTime");
            btnAddNote.Content = Context.ResourceProvider.GetString("AddNote");

            GrpLogVariable.Header = Context.ResourceProvider.GetString("LogVariables");
            GrpView.Header = Context.ResourceProvider.GetString("ViewVariable");
            VariableName.Header = Context.ResourceProvider.GetString("VariableName");
            UnitText.Header = Context.ResourceProvider.GetString("Unit");
            Value.Header = Context.ResourceProvider.GetString("Value");
            MaxValue.Header = Context.ResourceProvider.GetString("MaxValue");
            MinValue.Header = Context.ResourceProvider.GetString("MinValue");
            Average.Header = Context.ResourceProvider.GetString("Average");
            chkStartTime.Content = Context.ResourceProvider.GetString("Enabled");
            chkStopTime.Content = Context.ResourceProvider.GetString("Enabled");
            LogRecord.Text = Context.ResourceProvider.GetString("Recordslogged");
            TimeElapsed.Text = Context.ResourceProvider.GetString("ElapsedTime");
            Logfilesize.Text = Context.ResourceProvider.GetString("Logfilesize");
            GrpLoadSave.Header = Context.ResourceProvider.GetString("SaveOrLoadLogsettings");
            btnLoadSetting.Content = Context.ResourceProvider.GetString("LoadSettings");
            btnSaveSetting.Content = Context.ResourceProvider.GetString("SaveSettings");
            FilePathTextblock.Text = Context.ResourceProvider.GetString("FilePath");
            GrpLogStatus.Header = Context.ResourceProvider.GetString("LoggingSessionConfigView_LogStatus");
            GrpLogstatistics.Header = Context.ResourceProvider.GetString("Logstatistics");
            txtUnit.Text = Context.ResourceProvider.GetString("ExpectedValveClosureTimeUnit");
            txtFilesize.Text = Context.ResourceProvider.GetString("FilesizeUnit");
            GrpAddNote.Header = Context.ResourceProvider.GetString("LoggingSessionConfigView_btnAddNote");
            txtSensIndex.Text = Context.ResourceProvider.GetString("SensorIndex");
        }

        /// <summary>
        /// Turns a nullable time into a plain DateTime and uses DateTime.MinValue for null, so
        /// imported INI times never leave a picker unset.
        /// </summary>
        private DateTime GetDateTime(DateTime? dateTime)
        {
            if (dateTime.HasValue)
            {
                return dateTime.Value;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Revalidates on every key release and then pushes the interval into LogSubSession. A
        /// typed 0 is replaced by the localized "1" string and the unit combo goes back to index 1,
        /// so the saved interval is never zero.
        /// </summary>
        private void txtloggingInterval_KeyUp(object sender, RoutedEventArgs e)
        {
            EnableDisableControls();

            if ((!string.IsNullOrWhiteSpace(this.txtloggingInterval.Text)))
            {
                String text = txtloggingInterval.Text.Trim();

                // Convert.ToInt32 parses the untrimmed text; the copy, cut and paste block in
                // txtloggingInterval_PreviewExecuted limits how text reaches this box.
                if (Convert.ToInt32(txtloggingInterval.Text) == 0)
                {
                    txtloggingInterval.Text = Context.ResourceProvider.GetString("1");
                    cmbTimeUnit.SelectedIndex = 1;
                }
                _ViewModel.LogSubSession.TimeInterval = Convert.ToInt32(this.txtloggingInterval.Text);
            }
        }

        /// <summary>
        /// Replaces a zero interval with the localized "1" when the unit drop-down opens, so a zero
        /// cannot stay in place while a unit is chosen.
        /// </summary>
        private void cmbTimeUnit_Opened(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtloggingInterval.Text.Trim()))
            {
                if (Convert.ToInt32(txtloggingInterval.Text) == 0)
                {
                    txtloggingInterval.Text = Context.ResourceProvider.GetString("1");
                }
            }
        }
        /// <summary>
        /// Reports whether any child variable in the tree is checked. The break leaves only the
        /// inner loop, so later categories are still scanned, but result cannot go back to false
        /// once set.
        /// </summary>
        private bool IsLogVariableSelected()
        {
            bool result = false;
            foreach (LogVariableViewModel category in treeSelect.ItemsSource as ObservableCollection<LogVariableViewModel>)
            {
                foreach (var pvItem in category.Children)
                {
                    if (pvItem.IsChecked == true)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Marks the interval box red, shows the status icon and flags the control disabled when
        /// the interval is blank or nothing is selected; otherwise it clears those marks and
        /// enables Start. The warning popup is skipped while the widget is closing.
        /// </summary>
        private void EnableDisableControls()
        {
            try
            {
                if (txtloggingInterval.Text.Trim() == string.Empty || !IsLogVariableSelected())
                {
                    if (!_isClose)
                    {
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("LoggingIntervalInvalid")
                       + "\n \n " + System.DateTime.Now.ToString(), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Warning);
                    }
                    this.txtloggingInterval.BorderBrush = new SolidColorBrush(Colors.Red);
                    StatusIcon.Visibility = Visibility.Visible; btnStop.IsEnabled = false;
                    IsControlDisabled = true;
                }
                else
                {
                    btnStart.IsEnabled = true;
                    this.txtloggingInterval.BorderBrush = new SolidColorBrush(Colors.Gray);
                    StatusIcon.Visibility = Visibility.Hidden;
                    IsControlDisabled = false;
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception occurred in EnableDisableControls",ex);
            }
        }

        /// <summary>
        /// Start schedule check against the current clock. A date before today fails; a time today
        /// must be at least one second ahead, so now plus 0.5 s fails and now plus 5 s passes; any
        /// later date passes. Callers check HasValue first because .Value throws on null.
        /// </summary>
        public bool IsValidStartTime()
        {
            DateTime currentDateTime = DateTime.Now;
            DateTime scheduledDateTime = dtpStartTime.SelectedDateTime.Value;
            TimeSpan span = new TimeSpan(scheduledDateTime.Ticks - currentDateTime.Ticks);
            if (DateTime.Compare(scheduledDateTime.Date, DateTime.Today) < 0)
            {
                return false;
            }
            else if (DateTime.Compare(scheduledDateTime.Date, DateTime.Today) == 0)
            {
                if ((span.TotalSeconds < 1))
                {
                    return false;
                }
            }
            else if ((DateTime.Compare(scheduledDateTime, DateTime.Today) > 0))
            {
                return true;
            }
            return true;
        }
        
        /// <summary>
        /// Handles checking the scheduled-start box. An invalid or missing start time unchecks the
        /// box. A valid one locks the path, interval and unit controls, confirms overwrite or
        /// append, stores the start time, opens the file writer and saves the selection so the
        /// scheduler has variables to log.
        /// </summary>
        private void ChkFromDate_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime? startTime = dtpStartTime.SelectedDateTime;

                if (startTime.HasValue)
                {
                    if (!IsValidStartTime())
                    {
                      if (ProlinkMessageBox.Show(Context.ResourceProvider.GetString("LoggingSession_Start_Scheduler_Message"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error) == MessageBoxResults.OK)
                      {
                        chkStartTime.IsChecked = false;
                      }
                      // ResetStartStopTime stops the view model and clears the status only if a
                      // schedule box is still checked after the message box.
                      ResetStartStopTime();
                        return;
                    }

                    if (chkStopTime.IsChecked == true)
                    {
                        // Here startTime receives the stop picker and endTime the start picker, so
                        // the test is "stop earlier than start"; in that case EnableStopTime(true)
                        // resets the stop picker to now and unchecks the stop box.
                        startTime = dtpStopTime.SelectedDateTime;
                        DateTime? endTime = dtpStartTime.SelectedDateTime;
                        if (startTime.HasValue && endTime.HasValue && startTime.GetValueOrDefault() < endTime.GetValueOrDefault())
                        {
                            EnableStopTime(true);
                        }
                    }
                    dtpStartTime.IsEnabled = false;
                    btnBrowse.IsEnabled = false;
                    txtloggingInterval.IsEnabled = false;
                    cmbTimeUnit.IsEnabled = false;
                    // Runs only if the start box is still enabled and checked; an earlier branch
                    // may already have unchecked it.
                    if (chkStartTime.IsEnabled && (bool)chkStartTime.IsChecked)
                    {
                        if (CheckOverWrite())
                        {
                            startTime = dtpStartTime.SelectedDateTime;
                            DateTime date = startTime.Value;
                            _ViewModel.LogSubSession.ScheduledStartTime = date;
                            _ViewModel.FilePath = txtFilePath.Text;                            
                            // The writer is created with the current delimiter before Save, so a
                            // later format change needs the box unchecked and checked again to
                            // take effect.
                            _ViewModel.CreateFileWriter(FileFormatDelimiter);
                            isProcessVariableSelected();
                            // && binds tighter than ||, so Save runs when the first device has
                            // variables and a tree item is checked, or whenever
                            // IsDefaultItemChecked is true on its own.
                            if (_ViewModel.LogSubSession.LogDevices.Count > 0 && _ViewModel.LogSubSession.LogDevices[0].LogVariables.Count > 0 && IsTreeItemChecked || _ViewModel.IsDefaultItemChecked)
                            {
                                Save();
                            }
                        }
                        else
                        {
                            chkStartTime.IsChecked = false;
                        }
                    }
                }
                else
                {
                    ProlinkMessageBox.Show(Context.ResourceProvider.GetString("Invalidtime"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    chkStartTime.IsChecked = false;
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception occurred in ChkFromDate_Checked", ex);
            }
        }

        /// <summary>
        /// Stop schedule check. A date before today fails; for a stop today it must be at least one
        /// second after the start picker, not after now, so start 10:00:00 with stop 09:59:00
        /// fails. Any exception, such as an unset picker, is logged and returns false.
        /// </summary>
        public bool IsValidStopTime()
        {
            try
            {
                DateTime startDateTime = dtpStartTime.SelectedDateTime.Value;
                DateTime stopDateTime = dtpStopTime.SelectedDateTime.Value;
                TimeSpan span = new TimeSpan(stopDateTime.Ticks - startDateTime.Ticks);
                if (DateTime.Compare(stopDateTime.Date, DateTime.Today) < 0)
                {
                    return false;
                }
                else if (DateTime.Compare(stopDateTime.Date, DateTime.Today) == 0)
                {
                    if ((span.TotalSeconds < 1))
                    {
                        return false;
                    }
                }
                else if (DateTime.Compare(stopDateTime, DateTime.Today) > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred in IsValidStopTime", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Undoes a scheduled start: clears the time, closes the writer opened in
        /// ChkFromDate_Checked, removes the trigger, resets the start picker to now and unlocks the
        /// controls locked there.
        /// </summary>
        private void ChkFromDate_Unchecked(object sender, RoutedEventArgs e)
        {
            _ViewModel.LogSubSession.ScheduledStartTime = null;
            _ViewModel.CloseWriter();
            _ViewModel.RemoveStartTrigger();
            EnableStartTime(true);
            dtpStartTime.IsEnabled = true;
            btnBrowse.IsEnabled = true;
            txtloggingInterval.IsEnabled = true;
            cmbTimeUnit.IsEnabled = true;
        }

        /// <summary>
        /// Undoes a scheduled stop: clears the stored time, removes the stop trigger and resets the
        /// stop picker to now.
        /// </summary>
        private void ChkToDate_Unchecked(object sender, RoutedEventArgs e)
        {
            _ViewModel.LogSubSession.ScheduledStopTime = null;
            _ViewModel.RemoveStopTrigger();
            EnableStopTime(true);
            dtpStopTime.IsEnabled = true;
        }
        
        /// <summary>
        /// Handles checking the scheduled-stop box. An invalid stop time shows an error and
        /// unchecks the box; execution then carries on, but the later IsChecked test fails. The
        /// stop time is stored and the session handed to the task manager only when a start is also
        /// scheduled and a variable is selected.
        /// </summary>
        private void ChkToDate_Checked(object sender, RoutedEventArgs e)
        {
            try 
            {
                if (dtpStopTime.SelectedDateTime.HasValue)
                {
                    if (!IsValidStopTime())
                    {
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("LoggingSession_End_Scheduler_Message"),
                            Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        chkStopTime.IsChecked = false;
                    }
                    isProcessVariableSelected();
                    if (chkStopTime.IsEnabled && (bool)chkStopTime.IsChecked)
                    {
                        if (chkStartTime.IsChecked == true && IsTreeItemChecked)
                        {
                            DateTime date = dtpStopTime.SelectedDateTime.Value;
                            _ViewModel.LogSubSession.ScheduledStopTime = date;
                            _ViewModel.AddSessionToTaskManger();
                        }
                    }
                }
                else
                {
                    ProlinkMessageBox.Show(Context.ResourceProvider.GetString("Invalidtime"),
                          Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    chkStopTime.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred in ChkToDate_Checked",ex);
            }          
        }

        /// <summary>
        /// Locks or unlocks the settings that must not change during a session; the sensor index
        /// combo is included only when neptuneSP is set.
        /// </summary>
        private void EnableDisableAllControls(bool isEnable)
        {
            txtloggingInterval.IsEnabled = isEnable;
            treeSelect.IsEnabled = isEnable;
            cmbTimeUnit.IsEnabled = isEnable;
            chkLogErrorStatus.IsEnabled = isEnable;
            if (neptuneSP)
            {
                cmboSensorIndex.IsEnabled = isEnable;
            }
        }

        /// <summary>
        /// Enabling also resets the picker to now and unchecks the stop box, which raises
        /// ChkToDate_Unchecked and clears any stored stop trigger.
        /// </summary>
        private void EnableStopTime(bool isEnable)
        {
            dtpStopTime.IsEnabled = isEnable;
            if (isEnable)
            {
                dtpStopTime.SelectedDateTime = System.DateTime.Now;
                chkStopTime.IsChecked = false;
            }
        }

        /// <summary>
        /// Clears both schedules and stops the view model, but only if one of the schedule boxes is
        /// checked; otherwise nothing changes.
        /// </summary>
        private void ResetStartStopTime()
        {
            if (chkStartTime.IsChecked == true || chkStopTime.IsChecked == true)
            {
                EnableStartTime(true);
                EnableStopTime(true);
                _ViewModel.Stop();
                UpdateSessionStatus(LogSessionStatusCode.SESSION_STATUS_NONE);
            }
        }

        /// <summary>
        /// Enabling resets the start picker to now and unchecks the start box, which raises
        /// ChkFromDate_Unchecked and closes the writer and start trigger.
        /// </summary>
        private void EnableStartTime(bool isEnable)
        {
            dtpStartTime.IsEnabled = isEnable;
            if (isEnable)
            {
                dtpStartTime.SelectedDateTime = System.DateTime.Now;
                chkStartTime.IsChecked = false;
                dtpStartTime.IsEnabled = isEnable;
            }
        }

        /// <summary>
        /// Sets button and picker states for _LoggingState. Started and in-progress lock Start,
        /// Browse and the schedule and reset StartTime; waiting and none reopen them; a read error
        /// keeps only Stop available. Other states leave the controls as they are.
        /// </summary>
        private void EnableLoggingControls()
        {
            switch (_LoggingState)
            {
                case LogSessionStatusCode.SESSION_STARTED:
                case LogSessionStatusCode.SESSION_IN_INPROGRESS:
                    IsSessionStopped = false;
                    btnStart.IsEnabled = false;
                    dtpStartTime.IsEnabled = false;
                    btnStop.IsEnabled = true;
                    btnBrowse.IsEnabled = false;
                    chkStartTime.IsEnabled = false;
                    ProcessVizCheckBox.IsEnabled = false;                   
                    // StartTime is reset on every started or in-progress update, so the elapsed
                    // time used when stopping counts from the most recent of those updates.
                    StartTime = DateTime.Now;
                    break;

                case LogSessionStatusCode.SESSION_WAITING:
                    btnStart.IsEnabled = true;
                    dtpStartTime.IsEnabled = true;
                    btnStop.IsEnabled = false;
                    btnBrowse.IsEnabled = true;
                    chkStartTime.IsEnabled = true;
                    break;

                case LogSessionStatusCode.SESSION_STATUS_NONE:
                    if (System.IO.File.Exists(ProLinkPath.ProcessVizPath))
                    {
                        ProcessVizCheckBox.IsEnabled = true;
                    }
                    btnStart.IsEnabled = true;
                    dtpStartTime.IsEnabled = true;
                    chkStartTime.IsEnabled = true;
                    btnStop.IsEnabled = false;
                    break;

                case LogSessionStatusCode.ERROR_IN_READING:
                    btnStart.IsEnabled = false;
                    dtpStartTime.IsEnabled = false;
                    btnStop.IsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Applies a status from the view model on the UI thread. It records the state, refreshes
        /// the button states unless the control is flagged disabled, then sets the label, the
        /// progress animation and the file format panel for that status.
        /// </summary>
        public void UpdateSessionStatus(LogSessionStatusCode status)
        {
            if (lblLoggingState.Dispatcher.CheckAccess())
            {
                _LoggingState = status;
                // The progress image is first made visible for every status; the stop, error and
                // idle branches below hide it again.
                imgProgress.Visibility = System.Windows.Visibility.Visible;
                if (!IsControlDisabled)
                {
                    EnableLoggingControls();
                }
                switch (status)
                {
                    case LogSessionStatusCode.SESSION_PAUSED:
                        break;

                    case LogSessionStatusCode.SESSION_WAITING:
                        // Waiting hides the progress display only when no session is running, so a
                        // scheduled start that has already begun keeps its animation.
                        if (!IsSessioninProgress)
                        {
                            imgProgress.Visibility = System.Windows.Visibility.Hidden;
                            FileFormatSelectionPanel.IsEnabled = true;
                            IsSessioninProgress = false;
                        }
                        break;

                    case LogSessionStatusCode.SESSION_IN_INPROGRESS:
                        if (Context != null)
                        {                            
                            string locText = Context.ResourceProvider.GetString("LoggingSession_SessionInprogress");
                            lblLoggingState.Text = locText;
                        }
                        btnLoadSetting.IsEnabled = false;
                        btnAddNote.IsEnabled = true;
                        EnableLoggingControls();
                        EnableDisableAllControls(false);
                        imgProgress.StartAnimate();
                        FileFormatSelectionPanel.IsEnabled = false;
                        IsSessioninProgress = true;
                        break;

                    case LogSessionStatusCode.SESSION_STARTED:
                        if (Context != null )
                        {
                            string locText = Context.ResourceProvider.GetString("LoggingSession_SessionStarted");
                            lblLoggingState.Text = locText;
                        }
                        imgProgress.StartAnimate();
                        FileFormatSelectionPanel.IsEnabled = false;
                        IsSessioninProgress = true;
                        btnAddNote.IsEnabled = true;
                        break;

                    // Stop restores every control, resets both schedules to now, and re-enables
                    // Load Settings unless an operator is logged in. The IsSessionStopped guard
                    // makes the visualizer hand-off run once even if this status arrives again.
                    case LogSessionStatusCode.SESSION_STOPPED:
                        string lblText = null;
                        if (Context != null)
                        {
                            lblText = Context.ResourceProvider.GetString("LoggingSession_SessionStopped");
                        }
                        lblLoggingState.Text = lblText;
                        EnableStopTime(true);
                        EnableStartTime(true);
                        EnableDisableAllControls(true);
                        imgProgress.StopAnimate();
                        imgProgress.Visibility = System.Windows.Visibility.Hidden;
                        EnableDisableAllControls(true);
                        chkStartTime.IsEnabled = true;
                        btnStart.IsEnabled = true;
                        btnStop.IsEnabled = false;
                        btnBrowse.IsEnabled = true;
                        if (System.IO.File.Exists(ProLinkPath.ProcessVizPath))
                        {
                            ProcessVizCheckBox.IsEnabled = true;
                        }
                        if (Context != null && !(Context.Device.IsFeatureEnabled("IsOperatorLoggedIn")))
                        {
                            btnLoadSetting.IsEnabled = true;
                        }
                        IsSessioninProgress = false;
                        FileFormatSelectionPanel.IsEnabled = true;
                        btnAddNote.IsEnabled = false;
                        if (!IsSessionStopped)
                        {
                            IsSessionStopped = true;
                            OpenProcessVizWhenStopsLogging();
                        }
                        break;

                    case LogSessionStatusCode.ERROR_IN_READING:
                        if (Context != null)
                        {
                            string locText = Context.ResourceProvider.GetString("LoggingSession_ErrorReading");
                            lblLoggingState.Text = locText;
                        }                      
                        IsSessioninProgress = false;
                        imgProgress.StopAnimate();
                        imgProgress.Visibility =System.Windows.Visibility.Hidden;
                        FileFormatSelectionPanel.IsEnabled = true;
                        break;

                    case LogSessionStatusCode.ERROR_WHILE_WRITING:
                        if (Context != null)
                        {
                            string locText = Context.ResourceProvider.GetString("LoggingSession_ErrorWriting");
                            lblLoggingState.Text = locText;
                        }                     
                        IsSessioninProgress = false;
                        imgProgress.StopAnimate();                        
                        FileFormatSelectionPanel.IsEnabled = true;
                        break;

                    // An idle status is ignored while a session is marked running, so a late NONE
                    // cannot wipe the label of an active session.
                    case LogSessionStatusCode.SESSION_STATUS_NONE:
                        if(!IsSessioninProgress)
                        {
                        lblLoggingState.Text = string.Empty;
                        imgProgress.StopAnimate();
                        imgProgress.Visibility = System.Windows.Visibility.Hidden;
                        FileFormatSelectionPanel.IsEnabled = true;
                        EnableLoggingControls();
                        IsSessioninProgress = false;
                        }
                        break;
                   // An invalid path shows its message through the application dispatcher,
                   // re-enables the controls and forces _LoggingState back to NONE so the close
                   // checks no longer see a running session.
                   case LogSessionStatusCode.ERROR_INVALID_FILEPATH:
                        if (Context != null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,(Action)delegate 
                        {
                            ProlinkMessageBox.Show(Context.ResourceProvider.GetString("InvalidFilePath"), Context.ResourceProvider.GetString("LogSessionWidget"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        });
                        
                    }
                    imgProgress.StopAnimate();
                    imgProgress.Visibility = System.Windows.Visibility.Hidden;
                    FileFormatSelectionPanel.IsEnabled = true;
                    btnStart.IsEnabled = true;
                    EnableDisableAllControls(true);
                    _LoggingState = LogSessionStatusCode.SESSION_STATUS_NONE;
                    IsSessioninProgress = false;
                    break;
                }
            }
            else
            {
                // Called from another thread: re-enters this method synchronously on the label's
                // dispatcher with the same status.
                lblLoggingState.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateSessionStatusDelegete(UpdateSessionStatus), status);
            }
        }

        /// <summary>
        /// Casts the nullable check state; this assumes the box is two-state so IsChecked is never
        /// null.
        /// </summary>
        public bool GetLogErrorStatus()
        {
            return (bool)chkLogErrorStatus.IsChecked;
        }

        /// <summary>
        /// Session identifier held for the view model; the control itself only stores it.
        /// </summary>
        public Guid SessionID
        {
            get { return _sessionID; }
            set { _sessionID = value; }
        }

        /// <summary>
        /// Disables Start and the visualizer option at once so a second click cannot start twice,
        /// records the start moment, then runs the shared start path.
        /// </summary>
        public void btnStart_Click(object sender, RoutedEventArgs e)
        {
            btnStart.IsEnabled = false;
            ProcessVizCheckBox.IsEnabled = false;
            StartTime = System.DateTime.Now;
            StartLoggingsession();
        }

        /// <summary>
        /// Starts or resumes a session. A blank interval warns and re-enables Start. After the
        /// overwrite or append choice, a paused session resumes; otherwise it saves the settings,
        /// resets every template, opens the writer and starts, in that order, so the writer sees
        /// the saved variables and file path.
        /// </summary>
        public void StartLoggingsession()
        {
            if (String.IsNullOrWhiteSpace(txtloggingInterval.Text))
            {
                ProlinkMessageBox.Show(Context.ResourceProvider.GetString("LoggingIntervalInvalid")
                       + "\n \n " + System.DateTime.Now.ToString(), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Warning);
                StatusIcon.Visibility = Visibility.Visible;
                btnStart.IsEnabled = true;
                return;
            }
            if (CheckOverWrite())
            {
                this.txtloggingInterval.BorderBrush = new SolidColorBrush(Colors.Gray);
                if (_LoggingState == LogSessionStatusCode.SESSION_PAUSED)
                {
                    _ViewModel.Resume();
                }
                else
                {
                    if (chkStartTime.IsChecked == true)
                    {
                        // Starting manually clears a scheduled start, which through
                        // ChkFromDate_Unchecked also closes any writer opened for the schedule.
                        EnableStartTime(true);
                    }

                    if (Save())
                    {
                        foreach (LogVariable variable in _ViewModel._LogTemplates)
                        {
                            variable.Reset();
                        }
                        _ViewModel.CreateFileWriter(FileFormatDelimiter);
                        _ViewModel.Start();
                        // Settings are locked only if Start has already moved the state off NONE;
                        // a start that failed at once leaves them editable.
                        if (_LoggingState != LogSessionStatusCode.SESSION_STATUS_NONE)
                        {
                            EnableDisableAllControls(false);
                            dtpStartTime.IsEnabled = false;
                            chkStartTime.IsEnabled = false;
                            btnLoadSetting.IsEnabled = false;
                        }
                    }                  
                }
            }
        }
        /// <summary>
        /// Stops the view model and then applies the stopped status directly, so the UI resets even
        /// if the view model reports nothing.
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            _ViewModel.Stop();
            UpdateSessionStatus(LogSessionStatusCode.SESSION_STOPPED);
            chkStartTime.IsEnabled = true;
        }

        /// <summary>
        /// Copies the interval, unit, file path and checked variables into LogSubSession and
        /// persists it through the view model. It returns false only when the interval is blank; a
        /// non-numeric interval throws from Convert.ToInt32.
        /// </summary>
        public override bool Save()
        {
            _ViewModel.LogSubSession.TimeUnit = cmbTimeUnit.SelectedValue.ToString();
            if (String.IsNullOrWhiteSpace(this.txtloggingInterval.Text))
            {
                return false;
            }
            _ViewModel.LogSubSession.TimeInterval = Convert.ToInt32(this.txtloggingInterval.Text);
            // Update Device Information
            LogDeviceModel logDevice;
            if (_ViewModel.LogSubSession.LogDevices.Count > 0)
            {
                // An existing device entry is looked up by this device's DeviceID, which is also
                // the Tag given to a new entry below, so repeated saves reuse one entry.
                logDevice = _ViewModel.LogSubSession.LogDevices[((Device)Context.Device).DeviceID];
            }
            else
            {
                logDevice = new LogDeviceModel();
                logDevice.DeviceName = Context.Device.DeviceName;
                logDevice.DeviceTypeCode = ((Device)Context.Device).Identity.DeviceTypeCode;
                logDevice.FirmwareRevision = ((Device)Context.Device).Identity.SoftwareRevision.ToString();
                logDevice.HartUniqueId = "";
                logDevice.Tag = ((Device)Context.Device).DeviceID;
                _ViewModel.LogSubSession.LogDevices.Add(logDevice);
            }

            // Each tree variable with a GroupItemName tag is removed from the device's list and
            // added back only if checked, so unchecked variables drop out while checked ones keep
            // their existing model.
            foreach (LogVariableViewModel category in treeSelect.ItemsSource as ObservableCollection<LogVariableViewModel>)
            {
                foreach (var pvItem in category.Children)
                {
                    var itemData = pvItem.Tag as GroupItemName;
                    if (itemData != null)
                    {
                        LogVariableModel logVariable = SaveOrUpdateLogVariable(logDevice, itemData);

                        if (logDevice.LogVariables.Contains(itemData.Name))
                        {
                            logDevice.LogVariables.Remove(logVariable);
                        }

                        if (pvItem.IsChecked == true)
                        {
                            logDevice.LogVariables.Add(logVariable);
                        }
                    }
                }
            }
            _ViewModel.FilePath = txtFilePath.Text;
            _ViewModel.Save();
            return true;
        }

        /// <summary>
        /// The visualizer option is usable only when the executable path points at an existing
        /// file.
        /// </summary>
        private void EnableDisableProcessViz()
        {
            if (System.IO.File.Exists(ProLinkPath.ProcessVizPath))
            {
                ProcessVizCheckBox.IsEnabled = true;
            }
            else
            {
                ProcessVizCheckBox.IsEnabled = false;
            }
        }

        /// <summary>
        /// Asks before reusing an existing log file. Yes overwrites (IsAppend false), No appends
        /// (IsAppend true), Cancel returns false and re-enables Start. A missing file starts a new
        /// file. Any other dialog result leaves the default true, and an exception returns false.
        /// </summary>
        private bool CheckOverWrite()
        {
            bool results = false;
            bool IsNeedToStartLog = true;
            MessageBoxResults msgBoxResults = MessageBoxResults.None;

            try
            {
                if (File.Exists(txtFilePath.Text))
                {
                    string msg = Context.ResourceProvider.GetString("LogSession_FileWriterMessage_label");
                    string Title = Context.ResourceProvider.GetString("LogSessionWidget");

                    msgBoxResults = ProlinkMessageBox.Show(String.Format(msg, _FileName), Title, MessageBoxButtons.YesNoCancel, MessageBoxImage.Question);
                    switch (msgBoxResults)
                    {
                        case MessageBoxResults.Yes:
                            btnStart.IsEnabled = false;
                            _ViewModel.IsAppend = false;
                            results = true;
                            IsNeedToStartLog = true;
                            break;

                        case MessageBoxResults.No:
                            _ViewModel.IsAppend = true;
                            results = true;
                            IsNeedToStartLog = true;
                            btnStart.IsEnabled = false;
                            break;

                        case MessageBoxResults.Cancel:
                            if (File.Exists(ProLinkPath.ProcessVizPath))
                            {
                                ProcessVizCheckBox.IsEnabled = true;
                            }
                            results = false;
                            IsNeedToStartLog = false;
                            btnStart.IsEnabled = true;
                            break;
                    }
                }
                else
                {
                    _ViewModel.IsAppend = false;
                    results = true;
                    return true;
                }
                return IsNeedToStartLog;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred in CheckOverWrite", ex);
                results = false;
            }
            return results;
        }

        /// <summary>
        /// Returns the device's existing model for this variable name, or a new model carrying the
        /// definition's name and label. The new model is not added here; Save decides that.
        /// </summary>
        private LogVariableModel SaveOrUpdateLogVariable(LogDeviceModel logDevice, GroupItemName itemDefinition)
        {
            LogVariableModel logVariable = null;
            if ((logDevice.LogVariables.Count > 0) && logDevice.LogVariables.Contains(itemDefinition.Name))
            {
                logVariable = logDevice.LogVariables[itemDefinition.Name];
            }

            if (logVariable == null)
            {
                logVariable = new LogVariableModel();
                logVariable.Name = itemDefinition.Name;
                logVariable.Label = itemDefinition.Label;
            }
            return logVariable;
        }

        /// <summary>
        /// Adds a trimmed, non-blank note to the running log through the view model; blank text is
        /// ignored.
        /// </summary>
        private void btnAddNote_click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(this.txtDataPointNote.Text))
                {
                    _ViewModel.AddLogNote(txtDataPointNote.Text.Trim());
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred in btnAddNote_click", ex);
            }
        }

        private void chkstopTime_changed(object sender, EventArgs e)
        {
            // Click fires after Checked or Unchecked, so the box state already reflects the
            // change. A stop time is applied only while the box is both enabled and checked.
            DateTime date;
            if (chkStopTime.IsEnabled && chkStopTime.IsChecked == true)
            {
                date = dtpStopTime.SelectedDateTime.Value;
                _ViewModel.LogSubSession.ScheduledStopTime = date;
                isProcessVariableSelected();
                if (_ViewModel.LogSubSession.LogDevices.Count > 0 && _ViewModel.LogSubSession.LogDevices[0].LogVariables.Count > 0 && IsTreeItemChecked)
                {
                    _ViewModel.SetStopTrigger(date);
                }
            }
            else
            {
                _ViewModel.LogSubSession.ScheduledStopTime = null;
            }

            try
            {
                string message = Context.ResourceProvider.GetString("LoggingSession_Scheduler_Label");
                DateTime? stopTime = dtpStopTime.SelectedDateTime;
                date = stopTime.Value;
                if (chkStopTime.IsEnabled && chkStopTime.IsChecked == true)
                {
                    //Validation to check if logging is set to start after stop time mentioned.
                    if (chkStartTime.IsEnabled)
                    {
                        DateTime? starttime = dtpStartTime.SelectedDateTime;
                        DateTime scheduledStartTime = starttime.Value;
                        if (date.CompareTo(scheduledStartTime) <= 0)
                        {
                            message = Context.ResourceProvider.GetString("LoggingSession_End_Scheduler_Message");
                            EnableStopTime(true);
                            return;
                        }
                    }

                    //Validation to check if stop time mentioned is earlier than current time.
                    if (date.CompareTo(System.DateTime.Now) <= 0)
                    {
                        if (_IsStopLoadingFromDB)
                        {
                            EnableStartTime(true);
                            EnableStopTime(true);
                            _IsStopLoadingFromDB = false;
                        }
                        else
                        {
                            message = Context.ResourceProvider.GetString("LoggingSession_Check_Sart_Stop_Scheduler_Message");
                            EnableStopTime(true);
                            if (chkStartTime.IsChecked == false) { EnableStartTime(true); }
                            return;
                        }
                    }

                    isProcessVariableSelected();
                    if (_ViewModel.LogSubSession.LogDevices.Count > 0 && _ViewModel.LogSubSession.LogDevices[0].LogVariables.Count > 0 && IsTreeItemChecked)
                    {
                        _ViewModel.SetStopTrigger(date);
                    }
                }
                else
                {
                    _ViewModel.RemoveStopTrigger();
                    chkStopTime.IsEnabled = true;
                    EnableStopTime(true);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred in chkstopTime_changed",ex);
            }
        }
        /// <summary>
        /// Typing a note re-enables Add Note only while a session is in progress.
        /// </summary>
        private void txtDataPointNote_KeyUp(object sender, KeyEventArgs e)
        {
            if (_LoggingState == LogSessionStatusCode.SESSION_IN_INPROGRESS)
            {
                btnAddNote.IsEnabled = true;
            }
        }

        /// <summary>
        /// Updates a variable's label in both the templates and the grid, and only when it is
        /// present in both.
        /// </summary>
        private void RefreshIteminDatatableonLangChanged(string name, string label)
        {
            if (_ViewLogDataModel.FindDataRow(name) != null)
            {
                if (_ViewModel._LogTemplates.Contains(name))
                {
                    _ViewModel._LogTemplates[name].Label = label;
                    _ViewLogDataModel.UpdateLabel(name, label);
                }
            }
        }

        /// <summary>
        /// Adds a variable to the grid and creates its template only when it is in neither, so
        /// repeated calls for the same key add nothing. The label is localized again here, and the
        /// data item definition is attached only when it exists and has a data type, before
        /// Initialize runs.
        /// </summary>
        public void AddItemToDataTable(string name, string label)
        {
            if (_ViewLogDataModel.FindDataRow(name) == null)
            {
                if (!_ViewModel._LogTemplates.Contains(name))
                {
                    _ViewLogDataModel.AddVariable(name, Context.ResourceProvider.GetString(label));
                    LogVariable logVariable = new LogVariable(name);
                    logVariable.Label = Context.ResourceProvider.GetString(label);
                    DataItemDefinition definition = DeviceWidget.Device.GetDataItemDefinition(name);
                    if (definition != null && definition.DataType != null)
                    {
                        logVariable.DataItemDef = definition;
                    }

                    logVariable.Initialize();
                    _ViewModel._LogTemplates.Add(logVariable);
                }
            }
        }

        /// <summary>
        /// Removes from templates only if present, but always asks the grid model to remove the
        /// row.
        /// </summary>
        private void RemoveItemFromDataTable(string name)
        {
            if (_ViewModel._LogTemplates.Contains(name))
            {
                _ViewModel._LogTemplates.Remove(name);
            }
            _ViewLogDataModel.RemoveVariable(name);
        }

        /// <summary>
        /// Brings templates and grid into line with the tree: checked variables are added, all
        /// others removed.
        /// </summary>
        private void AddOrRemoveLogItems()
        {
            foreach (LogVariableViewModel category in treeSelect.ItemsSource as ObservableCollection<LogVariableViewModel>)
            {
                foreach (var pvItem in category.Children)
                {
                    if (pvItem.IsChecked == true)
                    {
                        AddItemToDataTable(pvItem.Key, pvItem.Label);
                    }
                    else
                    {
                        RemoveItemFromDataTable(pvItem.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Sets IsTreeItemChecked when any variable is checked and returns it. It never sets false,
        /// so callers wanting a fresh answer must clear the flag first, as TreelistCheckBox_Click
        /// does.
        /// </summary>
        public bool isProcessVariableSelected()
        {
            foreach (LogVariableViewModel category in treeSelect.ItemsSource as ObservableCollection<LogVariableViewModel>)
            {
                foreach (var pvItem in category.Children)
                {
                    if (pvItem.IsChecked == true)
                    {
                        IsTreeItemChecked = true;
                        break;
                    }
                }
            }
            return IsTreeItemChecked;
        }

        /// <summary>
        /// if the user checks/unckecks a variable from logging tree view. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void TreelistCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Data table first, then a fresh selection test, then Save, so the saved session
            // matches the tree. Add Note is turned off because a selection change means no session
            // is running yet.
            AddOrRemoveLogItems();
            IsTreeItemChecked = false;
            isProcessVariableSelected();
            if (IsTreeItemChecked)
            {
                btnAddNote.IsEnabled = false;
                btnStart.IsEnabled = true;
                Save();
            }
            else
            {
                btnStart.IsEnabled = false;
            }
        }

        /// <summary>
        /// Receives a batch of read values, possibly from a worker thread, and refreshes the grid
        /// rows of variables that have a template. For selected device types and revisions,
        /// totalizer and inventory units are recomputed from the device before display.
        /// </summary>
        public void UpdateReadData(LogVariableCollection resultCollection, int noOfUpdate)
        {
            if (this.Dispatcher.CheckAccess())
            {
                foreach (LogVariable item in resultCollection)
                {
                    // Items with a null value or without a template are skipped, so variables
                    // unchecked after the read are not shown.
                    if ((item.Value != null) && (_ViewModel._LogTemplates.Contains(item.Name)))
                    {
                        LogVariable logVariable = _ViewModel._LogTemplates[item.Name];
                        // The unit remap applies to device type 70 at software revision 380 or
                        // more (38 or more when simulated or offline), type 72 over Modbus at 284
                        // or more (30 or more simulated or offline), and types 78 and 79 at any
                        // revision.
                        if ((((Device)Context.Device).Identity.DeviceTypeCode == 70 && (((Device)Context.Device).Identity.SoftwareRevision >= 380 ||
                            (Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && ((Device)Context.Device).Identity.SoftwareRevision >= 38)))
                            || (((Device)Context.Device).Identity.DeviceTypeCode == 72 && ((Context.Device.IsFeatureEnabled("IsModbus") &&
                            ((Device)Context.Device).Identity.SoftwareRevision >= 284) || (Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && ((Device)Context.Device).Identity.SoftwareRevision >= 30)))
                            || ((Device)Context.Device).Identity.DeviceTypeCode == 79 || ((Device)Context.Device).Identity.DeviceTypeCode == 78)
                        {
                            // Each totalizer or inventory name maps to its own
                            // source-configuration item; names not listed keep their unit.
                            switch (item.Name)
                            {
                                case "ConfigTotalizer1":
                                    logVariable.Unit = SetBatcherTotal("Totalizer1SourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigTotalizer2":
                                    logVariable.Unit = SetBatcherTotal("Totalizer2SourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigTotalizer3":
                                    logVariable.Unit = SetBatcherTotal("Totalizer3SourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigTotalizer4":
                                    logVariable.Unit = SetBatcherTotal("Totalizer4SourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigTotalizer5":
                                    logVariable.Unit = SetBatcherTotal("Totalizer5SourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigTotalizer6":
                                    logVariable.Unit = SetBatcherTotal("Totalizer6SourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigTotalizer7":
                                    logVariable.Unit = SetBatcherTotal("Totalizer7SourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigInventry1":
                                    logVariable.Unit = SetBatcherTotal("Totalizer8InvSourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigInventry2":
                                    logVariable.Unit = SetBatcherTotal("Totalizer9InvSourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigInventry3":
                                    logVariable.Unit = SetBatcherTotal("Totalizer10InvSourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigInventry4":
                                    logVariable.Unit = SetBatcherTotal("Totalizer11InvSourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigInventry5":
                                    logVariable.Unit = SetBatcherTotal("Totalizer12InvSourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigInventry6":
                                    logVariable.Unit = SetBatcherTotal("Totalizer13InvSourceConfig", logVariable.Unit);
                                    break;

                                case "ConfigInventry7":
                                    logVariable.Unit = SetBatcherTotal("Totalizer14InvSourceConfig", logVariable.Unit);
                                    break;
                            }
                        }
                        if (logVariable != null)
                        {
                            try
                            {
                                // Displays the template's value, unit and min, max and average
                                // texts, not the incoming item's, so the template must already
                                // have taken the new value.
                                _ViewLogDataModel.UpdateData(item.Name, logVariable.Value,
                                                            logVariable.Unit, logVariable.MinValueText,
                                                            logVariable.MaxValueText, logVariable.AvgValueText);
                            }
                            catch (Exception ex)
                            {
                                log.Error("Exception occurred in UpdateReadData", ex);
                            }
                        }
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateReadDataDelegate(this.UpdateReadData),resultCollection,noOfUpdate);
            }
        }

        /// <summary>
        /// Returns a replacement unit text for a totalizer whose source item reads 231; any other
        /// source value returns the unit passed in. The batch flow source picks which unit-code
        /// item and enumeration to read.
        /// </summary>
        public string SetBatcherTotal(string totalizerSource, string valueUnit)
        {
            ushort totalizerValue = Context.Device.ReadValue<ushort>(totalizerSource);
            ushort source = Context.Device.ReadValue<ushort>("DiscreteBatchFlowSource");
            // it indicates that user has defined atleast one batch for flow,so value will be read from batch totalizer source
            if (!string.IsNullOrEmpty(totalizerValue.ToString()) && totalizerValue.ToString() == "231" && !string.IsNullOrEmpty(source.ToString()))
            {
                string totalizerSourceToRead = "";
                string unitCodeToRead = "";
                switch (source.ToString())
                {
                    // Discrete Batch Flow Source is mass (std. or special)
                    case "0": //Mass Flow Rate
                    case "26": //Mass Flow Special Unit
                        totalizerSourceToRead = "StdOrSpclMassTotalOrInventUnitCode";
                        unitCodeToRead = "StdOrSpclMassTotalOrInventUnitCodeEnumeration";
                        break;
                    // Discrete Batch Flow Source is volume (std. or special)
                    case "5": // Std Volume Flow Rate
                    case "16": // Liquid Flow Rate ,actual
                    case "23": // Liquid Standard Volume Flow Special Measurement Unit,actual
                    case "29": // Gas Volume Flow Special Unit
                        totalizerSourceToRead = "StdOrSpclVolumeTotalOrInventUnitCode";
                        unitCodeToRead = "StdOrSpclVolumeTotalOrInventUnitCodeEnumeration";
                        break;
                    // Discrete Batch Flow Source is gsv
                    case "62": //GSV Flow Rate
                        totalizerSourceToRead = "GSVTotalOrInventUnitCode";
                        unitCodeToRead = "GSVTotalOrInventUnitCodeEnumeration";
                        break;
                    // Discrete Batch Flow Source is frequency input
                    case "91": //Frequency Input
                        totalizerSourceToRead = "FrequencyInputTotalorInventoryUnitCode";
                        unitCodeToRead = "FrequencyInputTotalorInventoryUnitCodeEnumeration";
                        break;
                }
                // Reads the unit code for the chosen family; a source value not listed in the
                // switch leaves both item names empty.
                ushort totalUnitCode = Context.Device.ReadValue<ushort>(totalizerSourceToRead);
                EnumerationDefinition enumDefinition = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration(unitCodeToRead);
                if (enumDefinition != null)
                {
                    EnumItemDefinition enumItem = enumDefinition.GetItemMatchingValue(totalUnitCode);
                    if (enumItem != null)
                    {
                        // Unit code 253 takes its text from the device item named by the
                        // definition's SpecialUnit; other codes use the localized label of the
                        // matching enumeration item. With no matching item, the passed-in unit is
                        // kept.
                        if (totalUnitCode == 253)
                        {
                            NDDADataItemDefinition specialUnit = ((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(totalizerSourceToRead);
                            valueUnit = Context.Device.ReadValue<string>(specialUnit.SpecialUnit);
                        }
                        else
                        {
                            valueUnit = Context.Device.ResourceProvider.GetString(enumItem.Label);
                        }
                    }
                }
            }
            return valueUnit;
        }
        
        /// <summary>
        /// Reruns validation of interval and selection on each key release in this box.
        /// </summary>
        private void txtSessionName_KeyUp(object sender, KeyEventArgs e)
        {
            EnableDisableControls();
        }
        /// <summary>
        /// Asks for an INI path and writes the current settings there. A blank interval is refused
        /// first. The suggested name is the device name with each run of non-alphanumeric,
        /// non-space characters turned into "_", then the sensor label and the localized session
        /// word.
        /// </summary>
        private void btnSaveSetting_Click(object sender, RoutedEventArgs e)
        {

            string indexString = string.Empty;
            if (!string.IsNullOrWhiteSpace(((Device)Context.Device).Identity.sensorIndex))
            {
                // Sensor index "0" maps to the first sensor label and any other non-blank value to
                // the second.
                indexString = ((Device)Context.Device).Identity.sensorIndex == "0" ?
                    Context.ResourceProvider.GetString("Sensor1") : Context.ResourceProvider.GetString("Sensor2");
            }
            if (String.IsNullOrWhiteSpace(this.txtloggingInterval.Text))
            {
                ProlinkMessageBox.Show(Context.ResourceProvider.GetString("LoggingIntervalEmptyError"), Context.ResourceProvider.GetString("LogSessionWidget"),
                            MessageBoxButtons.OK, MessageBoxImage.Error, MessageBoxResults.OK); return;
            }
            Forms.SaveFileDialog saveFileDialog = new Forms.SaveFileDialog();
            string initialFileName = Regex.Replace(Context.ResourceProvider.GetString(Context.Device.DeviceName), "[^a-zA-Z0-9 ]+", "_") + " " + indexString + " " + Context.ResourceProvider.GetString("LogSession");
            saveFileDialog.FileName = initialFileName;
            saveFileDialog.DefaultExt = "ini";
            saveFileDialog.Filter = "INI file (*.ini)|*.ini";
            saveFileDialog.InitialDirectory = System.Windows.Forms.Application.StartupPath;
            string dir = System.Windows.Forms.Application.StartupPath + "\\" + initialFileName;
            saveFileDialog.FilterIndex = 0;

            try
            {
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    WriteConfigurationSettings(saveFileDialog.FileName);
                    // The working directory is reset to the application path after the dialog and
                    // again at the end, since the file dialog can change it.
                    Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
                }
            }
            catch (Exception ex)
            {
               log.Error("Error while Exporting screen items to file", ex);
            }
            saveFileDialog.Dispose();
            saveFileDialog = null;
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
        }
        /// <summary>
        /// Event handler for click on Load setting button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLoadSetting_Click(object sender, RoutedEventArgs e)
        {
            // Picks an INI file and applies it through ImportSettingFormFile. Cancel disposes the
            // dialog; the working directory is restored afterwards either way.
            Forms.OpenFileDialog openFileDialog = new Forms.OpenFileDialog();
            string initialFileName = Context.ResourceProvider.GetString(Context.Device.DeviceName) + " " + Context.ResourceProvider.GetString("LogSession"); ;
            openFileDialog.DefaultExt = "ini";
            openFileDialog.FileName = initialFileName;
            openFileDialog.Filter = "INI file (*.ini)|*.ini";
            openFileDialog.InitialDirectory = System.Windows.Forms.Application.StartupPath;
            string dir = System.Windows.Forms.Application.StartupPath + "\\" + initialFileName;
            openFileDialog.FilterIndex = 0;
            try
            {
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ImportSettingFormFile(openFileDialog.FileName);
                    Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
                }
                else
                {
                    openFileDialog.Dispose();
                    openFileDialog = null;
                }
            }
            catch (Exception ex)
            {
                log.Error("Error while opening the screen items file", ex);
            }
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
        }
        /// <summary>
        /// Lets the user choose the log file. The extension and filter follow FileFormatType. The
        /// chosen folder is remembered per widget name through ProLinkSettings, and the path goes
        /// to both the view model and the path box. On cancel the view model path falls back to the
        /// application folder plus _FileName, while the box keeps its text.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            string indexString = string.Empty;
            if (!string.IsNullOrWhiteSpace(((Device)Context.Device).Identity.sensorIndex))
            {
                indexString = ((Device)Context.Device).Identity.sensorIndex == "0" ?
                    Context.ResourceProvider.GetString("Sensor1") : Context.ResourceProvider.GetString("Sensor2");
                indexString = "-" + indexString;
            }
            Forms.SaveFileDialog saveFileDialog = new Forms.SaveFileDialog();
            if (FileFormatType == "csv")
            {
                saveFileDialog.DefaultExt = "csv";
                saveFileDialog.Filter = "CSV file (*.csv)|*.csv";
            }
            else
            {
                saveFileDialog.DefaultExt = "txt";
                saveFileDialog.Filter = "txt file (*.txt)|*.txt";
            }
            saveFileDialog.AddExtension = true;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = "Save As";
            string initialFileName = Regex.Replace(Context.ResourceProvider.GetString(Context.Device.DeviceName), "[^a-zA-Z0-9 ]+", "_");
            saveFileDialog.FileName = initialFileName + " " + Context.ResourceProvider.GetString("LogData") + " " + indexString;
            // CreateOrSaveDialogPath returns the dialog prepared with the remembered folder for
            // this widget, starting from the path now in the box.
            saveFileDialog = (Forms.SaveFileDialog)ProLinkSettings.CreateOrSaveDialogPath(saveFileDialog, DeviceWidget.Name, txtFilePath.Text);

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _FileName = Path.GetFileName(saveFileDialog.FileName);
                //Saving dialog path to ini
                Path.GetDirectoryName(saveFileDialog.FileName);
                ProLinkSettings.DialogPathUpdate(DeviceWidget.Name, saveFileDialog.FileName.ToString());

                _ViewModel.FilePath = saveFileDialog.FileName;
                txtFilePath.Text = saveFileDialog.FileName;
            }
            else
            {
                _ViewModel.FilePath = ProLinkPath.ApplicationPath + "\\" + _FileName;
            }
            saveFileDialog.Dispose();


        }

        /// <summary>
        /// Builds the default log file path and creates its folder. Example: device name
        /// "Flow/Meter 2" with sensor index "0" gives "Flow_Meter 2 &lt;LogData&gt;
        /// -&lt;Sensor1&gt;.csv" in the remembered folder, or in DataLogs under the application
        /// path when none is stored.
        /// </summary>
        private string GetOrCreateDirectoryPath()
        {
            string indexString = string.Empty;
            if (!string.IsNullOrWhiteSpace(((Device)Context.Device).Identity.sensorIndex))
            {
                indexString = ((Device)Context.Device).Identity.sensorIndex == "0" ? Context.ResourceProvider.GetString("Sensor1")
                    : Context.ResourceProvider.GetString("Sensor2");
                indexString = "-" + indexString;
            }
            string initialFileName;
            // Device type 60 takes its name from the identity; all others from the device.
            if (((Device)Context.Device).Identity.DeviceTypeCode == 60)
            {
                initialFileName = Regex.Replace(Context.ResourceProvider.GetString(((Device)Context.Device).Identity.DeviceName), "[^a-zA-Z0-9 ]+", "_");
            }
            else
            {
                initialFileName = Regex.Replace(Context.ResourceProvider.GetString(Context.Device.DeviceName), "[^a-zA-Z0-9 ]+", "_");
            }
            string dir = String.Empty;
            string path = ProLinkSettings.GetValue("DialogPath", DeviceWidget.Name, "");
            if (String.IsNullOrEmpty(path))
            {
                dir = ProLinkPath.ApplicationPath + "\\DataLogs";
            }
            else
            {
                dir = path;
            }
            /* Create directory if required*/
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            catch
            {
                // If the folder cannot be created, a path in the application folder is returned
                // and _FileName is left unchanged.
                if (FileFormatType == "csv")
                {
                    return ProLinkPath.ApplicationPath + "\\" + initialFileName + " " + Context.ResourceProvider.GetString("LogData") + " " + indexString + ".csv";
                }
                else
                {
                    return ProLinkPath.ApplicationPath + "\\" + initialFileName + " " + Context.ResourceProvider.GetString("LogData") + " " + indexString + ".txt";
                }
            }
            if (FileFormatType == "txt")
            {
                _FileName = initialFileName + " " + Context.ResourceProvider.GetString("LogData") + " " + indexString + ".txt";
                return dir + "\\" + _FileName;
            }
            else
            {
                _FileName = initialFileName + " " + Context.ResourceProvider.GetString("LogData") + " " + indexString + ".csv";
                return dir + "\\" + _FileName;
            }
        }
        
        /// <summary>
        /// Saves the session settings as an INI file. An existing file is deleted first so no stale
        /// keys remain, then the path, unit, checked variables, interval, error-status flag, both
        /// schedule times in en-US form, schedule flags, append mode, file type, delimiter and
        /// sensor index are written. Failures are logged only.
        /// </summary>
        private void WriteConfigurationSettings(String path)
        {
            try
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }
            }
            catch (Exception e)
            {
                log.Error("Error while deleting ini file",e);
            }
            try
            {
                IniFile iniStream = new IniFile(path);
                /* Write output to file */
                iniStream.WriteValue("Settingsfile", "FILEPATH", txtFilePath.Text);

                // The selected unit item is a pair whose key is a TimeUnitTypeInfo; its enum name
                // is written and parsed back with Enum.TryParse on import.
                KeyValuePair<TimeUnitTypeInfo, string> item = (KeyValuePair<TimeUnitTypeInfo, string>)this.cmbTimeUnit.SelectionBoxItem;
                iniStream.WriteValue("Settingsfile", "TimeUnit", item.Key.ToString());
                String key;
                bool tempVal;
                foreach (LogVariableViewModel category in treeSelect.ItemsSource as ObservableCollection<LogVariableViewModel>)
                {
                    foreach (var pvItem in category.Children)
                    {
                        tempVal = pvItem.IsChecked == true ? true : false;
                        if (tempVal == true)
                        {
                            // Only checked variables get an entry under SelectedPV; import treats
                            // any non-blank entry as checked.
                            iniStream.WriteValue("SelectedPV", pvItem.Key, pvItem.Name);
                        }
                    }
                }
                iniStream.WriteValue("Settingsfile", "TimeInterval", this.txtloggingInterval.Text);
                tempVal = (bool)chkLogErrorStatus.IsChecked;
                key = tempVal == true ? "1" : "0";
                iniStream.WriteValue("Settingsfile", "LogStatus", key);
                iniStream.WriteValue("Settingsfile", "FromTime", Convert.ToString(this.dtpStartTime.SelectedDateTime, _EnglishCultureInfo));
                iniStream.WriteValue("Settingsfile", "ToTime", Convert.ToString(this.dtpStopTime.SelectedDateTime, _EnglishCultureInfo));


                tempVal = (bool)chkStartTime.IsChecked;
                string timerStart = tempVal == true ? "1" : "0";
                tempVal = (bool)chkStopTime.IsChecked;
                string timerStop = tempVal == true ? "1" : "0";
                iniStream.WriteValue("Settingsfile", "TimerStart", timerStart);
                iniStream.WriteValue("Settingsfile", "TimerStop", timerStop);
                string tempAppend = _ViewModel.IsAppend ? "1" : "0";
                iniStream.WriteValue("Settingsfile", "Append", tempAppend);
                iniStream.WriteValue("Settingsfile", "LogFileType", CSVfileformat.IsChecked == true ? "CSV" : "TXT");
                // A tab delimiter is stored as the text "(tab)" because a bare tab would not
                // survive as an INI value.
                iniStream.WriteValue("Settingsfile", "Delimiter", FileFormatDelimiter == "\t"?"(tab)":FileFormatDelimiter);
                if (((Device)Context.Device).Identity.DeviceTypeCode == 24)
                {
                    iniStream.WriteValue("Settingsfile", "SensorIndex", Convert.ToString(cmboSensorIndex.SelectedIndex));
                }
                else
                {
                    // Devices other than type 24 store -1 here, and import skips that value.
                    iniStream.WriteValue("Settingsfile", "SensorIndex", "-1");
                }
            }
            catch (Exception exception)
            {
                log.Error("Error while writing to file",exception);
            }
        }
        /// <summary>
        /// Applies an INI file written by WriteConfigurationSettings. Unit, variable selection,
        /// interval, status flag, file type, sensor index, path, schedule times and flags, and
        /// append mode are restored, and Save then persists them. Setting the schedule boxes raises
        /// their Checked and Unchecked handlers, which apply their own checks. Any failure is
        /// logged and the rest is skipped.
        /// </summary>
        private void ImportSettingFormFile(String path)
        {
            bool status;
            try
            {
                IniFile tempIni = new IniFile(path);
                TimeUnitTypeInfo myTemp;
                if (Enum.TryParse(tempIni.ReadValue("Settingsfile", "TimeUnit"), out myTemp))
                {
                    cmbTimeUnit.SelectedValue = myTemp;
                }
                foreach (LogVariableViewModel category in treeSelect.ItemsSource as ObservableCollection<LogVariableViewModel>)
                {
                    foreach (var pvItem in category.Children)
                    {
                        // Every checked variable is cleared from tree and grid first, so the
                        // file's list replaces the current selection rather than adding to it.
                        if (pvItem.IsChecked==true)
                        {
                            RemoveItemFromDataTable(pvItem.Key);
                            pvItem.IsChecked = false;
                        }
                        if (!string.IsNullOrWhiteSpace(tempIni.ReadValue("SelectedPV", pvItem.Key)))
                        {
                            pvItem.IsChecked = true;
                            btnStart.IsEnabled = true;
                            if (!string.IsNullOrWhiteSpace(pvItem.Label))
                            {
                                AddItemToDataTable(pvItem.Key, pvItem.Label);
                            }
                            else
                            {
                                AddItemToDataTable(pvItem.Key, pvItem.Name);
                            }
                        }
                    }
                }
                txtloggingInterval.Text = tempIni.ReadValue("Settingsfile", "TimeInterval");
                status = tempIni.ReadValue("Settingsfile", "LogStatus") == "1" ? true : false;
                chkLogErrorStatus.IsChecked = Convert.ToBoolean(status);
                string file_delimitor = tempIni.ReadValue("Settingsfile", "Delimiter");
                // Any LogFileType other than "CSV" selects the text format and loads the stored
                // delimiter into the combo.
                if (tempIni.ReadValue("Settingsfile", "LogFileType") == "CSV")
                {
                    CSVfileformat.IsChecked = true;
                }
                else
                {
                    Txtfileformat.IsChecked = true;
                    Delimiter.Text = file_delimitor;
                }

                if (neptuneSP)
                {
                    String strSensorIndex = tempIni.ReadValue("Settingsfile", "SensorIndex");
                    ushort srtSensorIndexValue;
                    if (strSensorIndex != "-1")
                    {
                        if (UInt16.TryParse(strSensorIndex, out srtSensorIndexValue))
                        {
                            cmboSensorIndex.SelectedIndex = (int)srtSensorIndexValue;
                        }
                    }
                }
                if(FileFormatDelimiter == "(tab)")
                {
                    FileFormatDelimiter = "\t";
                }
                _ViewModel.FileFormatDelimiter = FileFormatDelimiter;

                txtFilePath.Text = tempIni.ReadValue("Settingsfile", "FilePath");
                _ViewModel.FilePath = txtFilePath.Text;
                _FileName = txtFilePath.Text;
                /* Reset all old values */
                this.dtpStartTime.SelectedDateTime = GetDateTime(Convert.ToDateTime(tempIni.ReadValue("Settingsfile", "FromTime"), _EnglishCultureInfo));
                this.dtpStopTime.SelectedDateTime = GetDateTime(Convert.ToDateTime(tempIni.ReadValue("Settingsfile", "ToTime"), _EnglishCultureInfo));

                status = tempIni.ReadValue("Settingsfile", "TimerStart") == "1" ? true : false;
                chkStartTime.IsChecked = status;
                status = tempIni.ReadValue("Settingsfile", "TimerStop") == "1" ? true : false;
                chkStopTime.IsChecked = status;
                status = tempIni.ReadValue("Settingsfile", "Append") == "1" ? true : false;
                _ViewModel.IsAppend = status;
                Save();
            }
            catch (Exception ex)
            {
                log.Error("Error while Import 0Setting Form File",ex);
            }
        }
        /// <summary>
        /// Culture changes are handled through the LanguageChanged subscription, so this override
        /// does nothing.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
        }

        /// <summary>
        /// Tears the widget down only after PrepareToClose has agreed. It unregisters the widget,
        /// closes and detaches the device widget, stops the session, unhooks the language handler,
        /// closes the view model and ends the execution-state bracket started in Initialize.
        /// </summary>
        public override void Close()
        {
            OnWidgetClosed();

            if (_isClose)
            {
                Context.RemoveUIWidget(this);
                Context.RemoveWidget(DeviceWidget);
                if (DeviceWidget != null)
                {
                    DeviceWidget.Close();
                }
                if (Context != null)
                {
                    Context.Device.RemoveControl(this.DeviceWidget);
                }
                _ViewModel.Stop();
                if (Context != null && Context.ResourceProvider != null)
                {
                    Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                }
                _ViewModel.Close();
                ThreadExecutionState.ThreadExecutionStop();
            }
        }

        /// <summary>
        /// Refuses closing only while a session is in progress, and then returns the device display
        /// name with a localized message through status.
        /// </summary>
        public override bool IsItSafeToClose(ref string status)
        {
            if (_LoggingState == LogSessionStatusCode.SESSION_IN_INPROGRESS)
            {
                status = this.GetDeviceDisplyNameAsLikeTabControl()+ " , " + Context.ResourceProvider.GetString("LoggingInProcess");
                return false;
            }
            return true;           
        }

        /// <summary>
        /// Builds "Tag[IP:Port] - Name" when the identity has both IPADDRESS and PORT keys,
        /// otherwise "Tag[Address] - Name", with the device name localized.
        /// </summary>
        protected string GetDeviceDisplyNameAsLikeTabControl()
        {           
            string deviceDisplayName = ((Device)Context.Device).Identity.DeviceTag;
            if (((Device)Context.Device).Identity.ContainsKey("IPADDRESS") && ((Device)Context.Device).Identity.ContainsKey("PORT"))
            {
                deviceDisplayName = deviceDisplayName + "[" + ((Device)Context.Device).Identity["IPADDRESS"].ToString() + ":" + ((Device)Context.Device).Identity["PORT"].ToString() + "] - " + Context.ResourceProvider.GetString(Context.Device.DeviceName);
            }
            else
            {
                deviceDisplayName = deviceDisplayName + "[" + ((Device)Context.Device).Identity.Address.ToString() + "] - " + Context.ResourceProvider.GetString(Context.Device.DeviceName);
            }
            return deviceDisplayName;
        }

        /// <summary>
        /// Decides whether Close may go ahead and records the answer in _isClose. A main-window
        /// close always agrees without asking; otherwise an in-progress session asks Yes/No with No
        /// as default, and only Yes agrees.
        /// </summary>
        public override bool PrepareToClose()
        {
            if (IsCalledFromMainWindowClose)
            {
                return _isClose = true;
            }
            else
            { 
            if (_LoggingState == LogSessionStatusCode.SESSION_IN_INPROGRESS)
            {
                MessageBoxResults result = ProlinkMessageBox.Show(Context.ResourceProvider.GetString("LoggingSession_SessionInProgressMessage")
                    , "", MessageBoxButtons.YesNo, MessageBoxImage.Warning, MessageBoxResults.No);
                if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
                {
                    return _isClose = false;
                }
                else
                {
                    return _isClose = true;
                }
            }
            else
            {
                return _isClose = true;
            }
           
            }
        }
        /// <summary>
        /// Calls Close directly; the teardown only happens if _isClose was already set by
        /// PrepareToClose.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Switches to the delimited text format: shows the delimiter controls, rebuilds the
        /// default path with a .txt name, and takes the delimiter from the selected combo item
        /// ("(tab)" meaning a tab) or else from the typed custom text.
        /// </summary>
        private void Txtfileformat_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                _ViewModel.LogFileType = LogSessionViewModel.FileType.FileTypeTXT;
                TextFileDelimiterText.Visibility = System.Windows.Visibility.Visible;
                Delimiter.Visibility = System.Windows.Visibility.Visible;
                // The null checks cover calls made while the XAML is still loading, before the
                // path box or the view model exists.
                if (txtFilePath != null)
                {
                    /* Re-create property "File Format Type" to avoid change in file name with delimiter */

                    FileFormatType = "txt";
                    txtFilePath.Text = GetOrCreateDirectoryPath();
                }
                var item = this.Delimiter.SelectedItem as ComboBoxItem;

                if (item != null)
                {
                    if (item.Content.ToString() == "(tab)")
                        FileFormatDelimiter = "\t";
                    else
                        FileFormatDelimiter = item.Content.ToString();

                    if (_ViewModel != null)
                    {
                        _ViewModel.FileFormatDelimiter = FileFormatDelimiter;
                    }
                }
                else
                {
                    FileFormatDelimiter = CustomDelimiter;
                    if (_ViewModel != null)
                    {
                        _ViewModel.FileFormatDelimiter = CustomDelimiter;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Switches back to CSV: hides the delimiter controls, forces a tab delimiter and rebuilds
        /// the default path with a .csv name. Each part runs only once its controls and view model
        /// exist.
        /// </summary>
        private void CSVfileformat_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TextFileDelimiterText != null && Delimiter != null && _ViewModel != null)
                {
                    _ViewModel.LogFileType = LogSessionViewModel.FileType.FileTypeCSV;
                    TextFileDelimiterText.Visibility = System.Windows.Visibility.Hidden;
                    Delimiter.Visibility = System.Windows.Visibility.Hidden;
                    FileFormatDelimiter = "\t";
                    _ViewModel.FileFormatDelimiter = FileFormatDelimiter;
                }
                if (txtFilePath != null)
                {

                    /* Re-create property "File Format Type" to avoid change in file name with delimiter */

                    FileFormatType = "csv";
                    txtFilePath.Text = GetOrCreateDirectoryPath();
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        /// <summary>
        /// A predefined delimiter takes effect only while the text format is checked; "(tab)"
        /// becomes a real tab character.
        /// </summary>
        private void Delimiter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var selectedDelimiter = (sender as ComboBox).SelectedItem as ComboBoxItem;

                if ((selectedDelimiter != null) && (Txtfileformat != null) && (Txtfileformat.IsChecked == true))
                {
                    if (selectedDelimiter.Content.ToString() == "(tab)")
                        FileFormatDelimiter = "\t";
                    else
                        FileFormatDelimiter = selectedDelimiter.Content.ToString();

                    if (_ViewModel != null)
                    {
                        _ViewModel.FileFormatDelimiter = FileFormatDelimiter;
                        FileFormatType = "txt";
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        /// <summary>
        /// Takes the typed delimiter as the custom one and applies it to the local field at once;
        /// blank or whitespace text gives an empty delimiter. The view model receives it when the
        /// text format is next checked.
        /// </summary>
        private void Delimiter_TextInput(object sender, KeyEventArgs e)
        {
            ComboBox delimit = sender as ComboBox;
            if (string.IsNullOrWhiteSpace(delimit.Text))
            {
                CustomDelimiter = string.Empty;
            }
            else
            {
                CustomDelimiter = delimit.Text;
            }
            FileFormatDelimiter = CustomDelimiter;
        }

        /// <summary>
        /// When the identity's sensor index parses as a number, it fills the sensor combo from the
        /// view model, preselects that index and records whether this is the service-port variant.
        /// </summary>
        private void cmboSensorIndex_Loaded(object sender, RoutedEventArgs e)
        {
            //Implemented for Neptune
            ushort serviceSensorIndex = 0;
            if (((Device)Context.Device).Identity.sensorIndex != null && UInt16.TryParse(((Device)Context.Device).Identity.sensorIndex, out serviceSensorIndex))
            {
                _ViewModel.SensorIndexModels();
                cmboSensorIndex.SelectedIndex = (int)serviceSensorIndex;
                cmboSensorIndex.ItemsSource = _ViewModel.LstSensorIndexModels;
                neptuneSP = _ViewModel.isNeptuneServicePort;
            }
        }

        /// <summary>
        /// Writes the chosen index to the device, reads it back and rebuilds the main window title
        /// as display name, sensor label, trimmed sensor type and widget name. It runs only when
        /// the identity index parses and the combo is enabled.
        /// </summary>
        private void cmboSensorIndex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int sensorIndex;

            if (Int32.TryParse(((Device)Context.Device).Identity.sensorIndex, out sensorIndex) && cmboSensorIndex.IsEnabled)
            {
                Context.Device.Write("SensorIndexSP", cmboSensorIndex.SelectedIndex);
                // A read-back of 0 selects the first sensor label; any other value selects the
                // second.
                string locTextSensorType = Context.Device.ReadValue<UInt16>("SensorIndexSP") == 0 ? "Sensor1" : "Sensor2";
                string sensorType = Context.Device.ReadValue<string>("SensorType_Str16");

                System.Windows.Application.Current.MainWindow.Title = Context.Device.DisplayName + "-" + Context.ResourceProvider.GetString(locTextSensorType) + "-" + sensorType.Trim() + "-" + Context.ResourceProvider.GetString(Definition.Name);
                
            }
            
        }

        /// <summary>
        /// Copy, cut and paste are marked handled before they run, so the interval can only be
        /// changed by typing, which the key-up checks see.
        /// </summary>
        private void txtloggingInterval_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy ||
                          e.Command == ApplicationCommands.Cut ||
                          e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Runs once per stop when the visualizer box is checked. Sessions longer than 120 seconds
        /// ask first, for example one started at 10:00:00 and stopped at 10:03:00 (180 s); shorter
        /// ones open the log file without asking.
        /// </summary>
        private void OpenProcessVizWhenStopsLogging()
        {
            if (!string.IsNullOrEmpty(ProLinkPath.ProcessVizPath))
            {
                ProcessVizCheckBox.IsEnabled = true;
            }
            if (ProcessVizCheckBox.IsChecked == true)
            {
                if (DateTime.Now.Subtract(StartTime).TotalSeconds > 120)
                {
                    MessageBoxResults result = MessageBoxResults.None;
                    string resultText = Context.ResourceProvider.GetString("OpenProcessVizPopupmessage");
                    string message = Context.ResourceProvider.GetString("ProLinkIII");
                    result = ProlinkMessageBox.Show(string.Format(resultText), message, MessageBoxButtons.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResults.Yes)
                    {
                        if (!string.IsNullOrEmpty(txtFilePath.Text))
                        {
                            OpenProcessViz(txtFilePath.Text);
                        }

                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(txtFilePath.Text))
                    {
                        OpenProcessViz(txtFilePath.Text);
                    }
                }
            }
        }
        /// <summary>
        /// Hands the log file to the external visualizer. A missing log file shows a message. Low
        /// free space below 500 asks OK/Cancel first. If the executable is missing, the option is
        /// turned off. Otherwise the program is started when it is not running, or the running
        /// instances are sent the file path and brought to the front.
        /// </summary>
        private void OpenProcessViz(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                MessageBoxResults result = MessageBoxResults.None;
                // Storage information check for high speed log files
                long actualSpace = ProcessVizRestrictions.GetStorageInformation();
                if (actualSpace < 500L)
                {
                    result = ProlinkMessageBox.Show(string.Format(Context.ResourceProvider.GetString("MemoryLimitExceed"), actualSpace), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel,MessageBoxImage.Error);
                }
                if (result == MessageBoxResults.OK || actualSpace > 500L)
                {
                    if (!System.IO.File.Exists(ProLinkPath.ProcessVizPath))
                    {
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("ProcessVizUnavailable"), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Information);
                        ProcessVizCheckBox.IsChecked = false;
                        ProcessVizCheckBox.IsEnabled = false;
                        return;
                    }
                    Process[] p = Process.GetProcessesByName("ProcessViz");
                    string ret = string.Empty;
                    bool result1 = true;
                    if (p.Length == 0)
                    {
                        using (Process process = new Process())
                        {
                            process.StartInfo.FileName = ProLinkPath.ProcessVizPath;
                            process.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                            process.Start();
                            // The UI thread blocks for two seconds after launch before the path is
                            // sent over the pipe.
                            System.Threading.Thread.Sleep(2000);
                            PipeClient.Send(Context.ResourceProvider, filePath, "LaunchDataVizFromProLinkPipe", 6000, out ret, out result1);
                        }
                    }
                    else
                    {
                        // One send is tried per running instance. A failed send stops the loop; a
                        // non-empty reply is parsed as an integer and passed to
                        // BringApplicationFront.
                        for (int i = p.Length; i > 0; i--)
                        {
                            PipeClient.Send(Context.ResourceProvider, filePath, "LaunchDataVizFromProLinkPipe", 6000, out ret, out result1);
                            if (result1 == false)
                            {
                                break;
                            }
                            if (!string.IsNullOrEmpty(ret))
                            {
                                int reti = 0;
                                int.TryParse(ret, out reti);
                                ForegroundSettings.BringApplicationFront("ProcessViz", reti);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                ProlinkMessageBox.Show(Context.ResourceProvider.GetString("FileDoesNotExist"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Releases the GDI+ image loaded in Initialize on an explicit dispose, then lets the base
        /// class clean up.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
            }

            base.Dispose(isDisposable);
        }
    }
}
