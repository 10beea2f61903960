/*
 * Shows a device's stored history of "MeterStatus" records (the last 20) in a grid, under header
 * lines built from the device's identity and serial-number reads. The constructors store the
 * device and container, resolve the resource provider and wire it into the two converters. When
 * supported, they also create and register a customer-info view model, which starts syncing
 * history on a real device. On Loaded, a real device waits two seconds on a timer before loading
 * the grid, while simulation loads at once. ShowStatus reports sync progress and reloads the grid
 * when the sync finishes. Clicking or selecting a row can pop up the abort text for its Reason,
 * and the converters style those Reason cells.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Globalization;
using ProLink.Core;
using System.Timers;
using ProLink.Core.Client;
using System.ComponentModel;
using Unity;
using ProLink.MessageBox;
using System.Drawing;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for MCMeterHIstory.xaml
    /// </summary>
    public partial class MCMeterHistory : UserControl, INotifyPropertyChanged, IMVGraphPage, IDisposable
    {
        #region Members

        // Logger
        readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Non-simulation grid model, recreated on each InitializeHistoryStatusModel call;
        /// ShowHyperLinkPopUp reads its HistoryAbortDictionary, so the reason popup can only appear
        /// outside simulation.
        /// </summary>
        HistoryMeterStatusViewModel MeterHistoryModel = null;
        IResourceProvider ResourceProvider;
        ClientNDDADevice _Device = null;
        MVDeviceData _DeviceInfo = null;
        IUnityContainer _Container = null;
        MeterVerificationContext _dbContext = null;
        MVCutomerInfoViewModel viewModel = null;
        MVCutomerInfoSimulationViewModel simulationViewModel = null;
        HistoryMeterStatusSimulationViewModel MeterHistorySimulationModel = null;
        System.Drawing.Image image = null;
        public MVSimulationStartPage StartPage;
        #endregion

        #region Properties
        /// <summary>
        /// Mirrors the last isSyncCompleted value passed to ShowStatus.
        /// </summary>
        public bool syncOvr = true;
        public bool _isSimulation = false;
        /// <summary>
        /// In previous-result mode the timer does not load the grid, and SetPageButtonsState leaves
        /// the Back button alone.
        /// </summary>
        public bool _isPreviousResult = false;
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Null or empty names are ignored instead of being raised as an all-properties change.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return;

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Constructor
        /// <summary>
        /// InitializeComponent must run first because the setup looks up the converters in
        /// resources and ApplyLabels writes to named elements.
        /// </summary>
        public MCMeterHistory(IUnityContainer unityContainer, MVSimulationStartPage startPage, ClientNDDADevice _Device, bool isStartPage, bool isPreviousResult, bool isSimulation)
        {
            InitializeComponent();
            InitializeMCHistoryView(unityContainer, startPage, _Device, isStartPage, isPreviousResult, isSimulation);
        }

        /// <summary>
        /// ResourceProvider is resolved before the converters and ApplyLabels, which both use it,
        /// so this order must be kept.
        /// </summary>
        private void InitializeMCHistoryView(IUnityContainer unityContainer, MVSimulationStartPage startPage, ClientNDDADevice _Device, bool isStartPage, bool isPreviousResult, bool isSimulation)
        {
            this._Device = _Device;
            _Container = unityContainer;
            _isSimulation = isSimulation;
            StartPage = startPage;
            _DeviceInfo = new MVDeviceData(_Device);

            _isPreviousResult = isPreviousResult;

            if (_Container != null)
                ResourceProvider = _Container.Resolve<IResourceProvider>();

            if (_Device != null)
            {
                // Either feature flag is enough to mark the device as supported; this flag gates
                // creation of the customer-info view model below.
                if ((_Device.IsFeatureEnabled("IsMeasurementConfidence")) || (_Device.IsFeatureEnabled("IsMCValnelioV623")))
                {
                    IsMCSupported = true;
                }
            }
            if (_Container != null)
                _dbContext = _Container.Resolve<MeterVerificationContext>();

            // The new view model is registered as an instance in the container, so later
            // resolutions of that type return this same object.
            if (!isStartPage && IsMCSupported && _Container != null)
            {
                if (_isSimulation)
                {
                    simulationViewModel = new MVCutomerInfoSimulationViewModel(null, _Device, _DeviceInfo, this);
                    _Container.RegisterInstance(simulationViewModel);
                }
                else
                {
                    viewModel = new MVCutomerInfoViewModel(null, _Device, _dbContext, _DeviceInfo, this);
                    _Container.RegisterInstance(viewModel);
                }
                // viewModel is only set in the non-simulation branch, so history syncing only
                // starts for a real device.
                if (viewModel != null)
                    viewModel.StartSyncingDeviceHistoryData();
            }
            // The converters live in the control's resources, so they get the provider here; if it
            // stays null they fall back to no underline and UnsetValue.
            TextDecorationsConverter textDecorationConverter = this.FindResource("TextDecorationsConverter") as TextDecorationsConverter;
            if (textDecorationConverter != null)
            {
                textDecorationConverter.ResourceProvider = ResourceProvider;
            }
            BrushConverter brushConverter = this.FindResource("BrushConverter") as BrushConverter;
            if (brushConverter != null)
            {
                brushConverter.ResourceProvider = ResourceProvider;
            }
            // Loaded is hooked after setup, so HistoryMeterStatus_Loaded can rely on the fields
            // above.
            Loaded += new RoutedEventHandler(HistoryMeterStatus_Loaded);
            ApplyLabels();
        }

        /// <summary>
        /// Never uses simulation or a start page; note that isPreviousResult comes before
        /// isStartPage here, the reverse of the other constructor.
        /// </summary>
        public MCMeterHistory(IUnityContainer unityContainer, ClientNDDADevice _Device, bool isPreviousResult, bool isStartPage)
        {
            InitializeComponent();
            InitializeMCHistoryView(unityContainer, null, _Device, isStartPage, isPreviousResult, false);
        }
        #endregion

        #region Methods
        private void HistoryMeterStatus_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Invoke is synchronous, so the header is filled in before the buttons and timer below
            // are set.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
             {
                 ApplyHeaderLabel();
             });

            btnExportData.IsEnabled = !_isSimulation;
            btnNextTestPage.IsEnabled = false;

            // A real device waits two seconds before loading the grid; System.Timers.Timer raises
            // Elapsed on a thread-pool thread, not the UI thread.
            if (!_isSimulation)
            {
                Timer timer = new Timer(2 * 1000);
                timer.Elapsed += Timer_Elapsed;
                timer.Start();
            }
            else
            {
                InitializeHistoryStatusModel();
            }
        }

        /// <summary>
        /// Used as a one-shot timer: it is stopped and disposed before its work is marshalled to
        /// the UI thread. In previous-result mode, Next is enabled only if _IsDataLoaded was
        /// already set by InitializeHistoryStatusModel.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Timer timer = (sender as System.Timers.Timer);
            timer.Stop();
            timer.Dispose();
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
            {
                if (_isPreviousResult)
                {
                    if (_IsDataLoaded)
                        btnNextTestPage.IsEnabled = true;
                }
                else
                    InitializeHistoryStatusModel();
            });
        }
        /// <summary>
        /// Set during construction when either feature flag is on.
        /// </summary>
        bool IsMCSupported;
        /// <summary>
        /// Produces two labels. For example, type code 0x48 gives "&lt;TransModel&gt;:
        /// &lt;5700Ethernet&gt;, &lt;TranSerialNum&gt;: &lt;serial&gt;, &lt;SensorModel&gt;:
        /// &lt;model&gt;", with each bracket being a localized string or a read value.
        /// </summary>
        public void ApplyHeaderLabel()
        {
            string result = ResourceProvider.GetString("TransModel") + ": ";



            // Any type code not listed falls back to the device's own trimmed name.
            switch (_Device.Identity.DeviceTypeCode)
            {
                case 0x46: // Generation 5 Meter
                    result += ResourceProvider.GetString("Gen5Meter");
                    break;
                case 0x48: // 5700 Ethernet
                    result += ResourceProvider.GetString("5700Ethernet");
                    break;
                case 0x49: // 5700 Fieldbus
                    result += ResourceProvider.GetString("5700Fieldbus");
                    break;
                case 0x47: // 5700 IS
                    result += ResourceProvider.GetString("5700IS");
                    break;
                case 0x4A: // 5700 Profibus
                    result += ResourceProvider.GetString("5700Profibus");
                    break;
                case 0x4E: // 1600 Ethernet Device
                    result += ResourceProvider.GetString("1600Ethernet");
                    break;
                case 0x4C: // 4700 FieldBus/HART Device
                    result += ResourceProvider.GetString("4700Device");
                    break;
                case 0x4F: //1600-C-Device
                    result += ResourceProvider.GetString("1600CDevice");
                    break;
                default:
                    result += _Device.DeviceName.Trim();
                    break;
            }



            //Transmitter

            result += ", " + ResourceProvider.GetString("TranSerialNum") + ": ";

            // A real device uses Read with an out object; if it yields null, the label simply ends
            // after the colon.
            if (!_isSimulation)
            {
                {
                    object data;
                    _Device.Read("FinalAssemblyNumber", out data);
                    if (data != null)
                        result += data.ToString().Trim();
                }
            }
            else
            {
                // In simulation, type code 50 reads the _Int32-suffixed parameter instead of the
                // plain one.
                var transmitterSerialNumber = _Device.Identity.DeviceTypeCode == 50 ? _Device.ReadValue<string>("FinalAssemblyNumber_Int32") : _Device.ReadValue<string>("FinalAssemblyNumber");
                if (transmitterSerialNumber != null)
                    result += transmitterSerialNumber.ToString().Trim();
            }
            //Sensor
            var sensorModelNumber = _Device.ReadValue<string>("SensorType_Str16");
            result += ", " + ResourceProvider.GetString("SensorModel") + ": ";
            // In simulation the model text is replaced by the Simulation_Connection string, but
            // only when the read returned something non-empty.
            if (!string.IsNullOrEmpty(sensorModelNumber))
                result += _isSimulation ? ResourceProvider.GetString("Simulation_Connection").Trim() : sensorModelNumber.ToString().Trim();

            // Uses the same type-code-50 switch to a suffixed parameter, here for the sensor
            // serial number.
            var SensorSerialNumber = _Device.Identity.DeviceTypeCode == 50 ? _Device.ReadValue<string>("SensorSerialNumber_UINT32") : _Device.ReadValue<string>("SensorSerialNumber");
            string extendedLabel = string.Empty;

            extendedLabel = extendedLabel + ResourceProvider.GetString("SensorSerialNum") + ": ";
            if (_DeviceInfo != null)
            {
                // Simulation shows the direct read; a real device shows the serial cached in
                // _DeviceInfo.
                extendedLabel += _isSimulation ? SensorSerialNumber : _DeviceInfo.SensorSerialNumber;
            }
            // The core processor serial is appended only when online mode is supported and the
            // Is8XX feature is off.
            if (_DeviceInfo != null && _DeviceInfo.IsOnlineSupported && _Device.IsFeatureEnabled("Is8XX") == false)
            {
                string CPSerialNum = _Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber");
                extendedLabel = extendedLabel + ", " + ResourceProvider.GetString("CPSerialNumber") + ": ";
                extendedLabel += CPSerialNum;
            }
            HistoryMeterLbl.Text = result;
            HistoryMeterExtensionLbl.Text = extendedLabel;
        }

        /// <summary>
        /// Called from Loaded in simulation, from the timer, and from ShowStatus when a sync
        /// completes; each call builds a fresh model and rebinds the grid.
        /// </summary>
        public void InitializeHistoryStatusModel()
        {
            //based on simulation pass the data to histroy page 
            if (_isSimulation)
                MeterHistorySimulationModel = new HistoryMeterStatusSimulationViewModel(_Device, this);
            else
                MeterHistoryModel = new HistoryMeterStatusViewModel(_Device, null, null);

            // _isSimulation is fixed per instance, so only one of the two models is ever non-null
            // here.
            if (MeterHistorySimulationModel != null)
            {
                DataContext = MeterHistorySimulationModel;
                //last 20 record will fetched
                grdMeterHistory.ItemsSource = MeterHistorySimulationModel.RetrievePreviousMVData("MeterStatus", 20);
            }
            else
            {
                DataContext = MeterHistoryModel;

                // Dispatcher.Invoke is synchronous and runs inline when already on the UI thread,
                // so the grid is bound before the visibility changes below.
                Action gridHisoryAction = new Action(() =>
                {
                    grdMeterHistory.ItemsSource = MeterHistoryModel.RetrievePreviousMVData("MeterStatus", 20, null);
                });
                this.Dispatcher.Invoke(gridHisoryAction);
            }
            // Swaps the loading indicator for the grid. _IsDataLoaded is what the timer checks in
            // previous-result mode.
            ImgProgress.Visibility = TxtStatus.Visibility = Visibility.Collapsed;
            grdMeterHistory.Visibility = btnExportData.Visibility = Visibility.Visible;
            // Next is enabled after every load, whatever the mode.
            btnNextTestPage.IsEnabled = true;
            _IsDataLoaded = true;
        }
        /// <summary>
        /// The Reason header text set here is compared in ShowHyperLinkPopUp, so both must use the
        /// same "Reason" key.
        /// </summary>
        public void ApplyLabels()
        {
            RunNumber.Header = ResourceProvider.GetString("RunNumber");
            DateTime.Header = ResourceProvider.GetString("AlertDateTime");
            Result.Header = ResourceProvider.GetString("Result");
            Reason.Header = ResourceProvider.GetString("Reason");
            TxtStatus.Text = ResourceProvider.GetString("PrviousResultLoading");
            btnExportData.Content = ResourceProvider.GetString("ExportDatatoCSVFile");
            btnBackTestPage.Content = ResourceProvider.GetString("Back");
            btnNextTestPage.Content = ResourceProvider.GetString("Next");
            btnCancelTestPage.Content = ResourceProvider.GetString("PerformLoopTestWizard_btnCancel");
        }

        /// <summary>
        /// The popup appears only when every condition holds: a row is selected, the non-simulation
        /// model exists, its abort dictionary has that row's Reason as a key, and the current cell
        /// sits in the localized Reason column.
        /// </summary>
        public void ShowHyperLinkPopUp()
        {
            object value = grdMeterHistory.SelectedItem;
            if (value != null)
            {
                HistoryStatusTable data = (HistoryStatusTable)value;
                if (data != null)
                    if (MeterHistoryModel != null)
                        if (MeterHistoryModel.HistoryAbortDictionary.Count > 0)
                            if (MeterHistoryModel.HistoryAbortDictionary.ContainsKey(data.Reason))
                                if (grdMeterHistory.CurrentCell.Column != null)
                                    if (grdMeterHistory.CurrentCell.Column.Header.ToString() == ResourceProvider.GetString("Reason"))
                                        ProlinkMessageBox.Show(MeterHistoryModel.HistoryAbortDictionary[data.Reason], ResourceProvider.GetString("PLIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
            }

        }

        /// <summary>
        /// Signature matches ShowStatus so the call can be re-posted to the UI thread.
        /// </summary>
        private delegate void ShowSyncStatusDelegete(bool isSyncCompleted, int current, int total);
        bool _IsDataLoaded;
        /// <summary>
        /// Safe to call from any thread. current is zero-based: current 4 with total 10 passes 5
        /// and 10 into the format string. When current is greater than total, the text is only
        /// cleared.
        /// </summary>
        public void ShowStatus(bool isSyncCompleted, int current, int total)
        {
            if (txtmsg.Dispatcher.CheckAccess() == true)
            {
                if (current > total)
                {
                    txtmsg.Text = "";
                }
                else
                {
                    StatusMsg.Visibility = Visibility.Visible;
                    string statusMessage = ResourceProvider.GetString("IDS_FCFV_THREAD_MSG");
                    txtmsg.Text = string.Format(statusMessage, current + 1, total);
                    // While a sync is running the device flag is cleared and Next and Export are
                    // disabled; a completed call sets the flag, re-enables the buttons, reloads
                    // the grid and hides the message.
                    _Device.IsStopSync = false;
                    syncOvr = isSyncCompleted;
                    btnNextTestPage.IsEnabled = false;
                    btnExportData.IsEnabled = false;
                    if (isSyncCompleted)
                    {
                        _Device.IsStopSync = true;
                        btnNextTestPage.IsEnabled = true;
                        btnExportData.IsEnabled = !_isSimulation;
                        InitializeHistoryStatusModel();
                        StatusMsg.Visibility = Visibility.Collapsed;
                        txtmsg.Text = "";
                    }
                }
            }
            else
            {
                // Re-enters itself synchronously on the UI dispatcher, so the calling thread
                // blocks until the update finishes.
                txtmsg.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ShowSyncStatusDelegete(ShowStatus), isSyncCompleted, current, total);
            }
        }
        #endregion

        public delegate void UpdatedataSourceDelegate();
        #region Events

        /// <summary>
        /// BeginInvoke queues the popup check, so it runs after the selection change has been
        /// handled.
        /// </summary>
        private void grdMeterHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(ShowHyperLinkPopUp));
        }

        /// <summary>
        /// Export is done by a newly built MVTestResult's click handler, with the page buttons
        /// disabled and a progress message shown around the call.
        /// </summary>
        private void btnExportData_Click(object sender, RoutedEventArgs e)
        {
            MVDeviceData deviceData = new MVDeviceData(_Device);
            if (deviceData != null)
            {
                MVTestResult testResult = new MVTestResult(_Container, _Device, deviceData, false);
                if (testResult != null)
                {
                    SetPageButtonsState(false, "ExportToCSVProgressMessage");
                    testResult.btnExportToCSV_Click(sender, e);
                    SetPageButtonsState(true, string.Empty);
                }
            }
        }

        /// <summary>
        /// Synchronous Invoke, so the button state has been applied before the caller goes on; in
        /// previous-result mode Back keeps its state.
        /// </summary>
        public void SetPageButtonsState(bool value, string message)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                btnExportData.IsEnabled = value;
                if (!_isPreviousResult)
                    btnBackTestPage.IsEnabled = value;
                btnNextTestPage.IsEnabled = value;
                ExportStatus.Text = ResourceProvider.GetString(message);
            }));
        }

        /// <summary>
        /// Also handles a click on a row that is already selected, which raises no
        /// SelectionChanged.
        /// </summary>
        private void grdMeterHistory_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowHyperLinkPopUp();
        }
        #endregion
        #region IDisposable Member               

        public void Dispose()
        {
            Dispose(true);
        }


        /// <summary>
        /// Only the managed image is released; setting it to null makes repeated calls harmless.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// A status that contains (as a substring) none of the listed localized texts, such as pass,
    /// unknown, failure bits, MC error or manual abort, is underlined; any match, an empty value or
    /// a missing provider gives no decoration.
    /// </summary>
    public class TextDecorationsConverter : IValueConverter
    {
        public IResourceProvider ResourceProvider
        {
            get;
            set;
        }

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            string status = value as string;
            if (!string.IsNullOrEmpty(status))
                if (ResourceProvider != null)
                    if (status.Contains(ResourceProvider.GetString("SMVPassResult")) ||
                        status.Contains(ResourceProvider.GetString("Unknown")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit6")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit7")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit8")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit9")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit10")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit11")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit12")) ||
                        status.Contains(ResourceProvider.GetString("MCError")) ||
                        status.Contains(ResourceProvider.GetString("ManualAbort")))

                        return new TextDecorationCollection();
                    else
                        return TextDecorations.Underline;

            return new TextDecorationCollection();
        }
        /// <summary>
        /// One-way only; converting back throws.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Uses the same list as TextDecorationsConverter, so both must be kept in step. Unmatched
    /// statuses turn blue, and UnsetValue lets the binding fall back to its fallback or default
    /// brush.
    /// </summary>
    public class BrushConverter : IValueConverter
    {
        public IResourceProvider ResourceProvider
        {
            get;
            set;
        }
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            string status = value as string;
            if (!string.IsNullOrEmpty(status))
                if (ResourceProvider != null)
                    if (status.Contains(ResourceProvider.GetString("SMVPassResult")) ||
                        status.Contains(ResourceProvider.GetString("Unknown")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit6")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit7")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit8")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit9")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit10")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit11")) ||
                        status.Contains(ResourceProvider.GetString("FaileBit12")) ||
                        status.Contains(ResourceProvider.GetString("MCError")) ||
                        status.Contains(ResourceProvider.GetString("ManualAbort")))

                        return DependencyProperty.UnsetValue;
                    else
                        return System.Windows.Media.Brushes.Blue;

            return DependencyProperty.UnsetValue;
        }
        /// <summary>
        /// One-way only; converting back throws.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
