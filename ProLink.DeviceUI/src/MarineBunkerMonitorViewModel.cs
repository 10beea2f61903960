/*
 * Drives the marine bunker monitor widget. It builds group models from the widget's layout
 * configuration, subscribes to every layout variable on the device, and handles each subscription
 * event in two steps: graph plotting and button state first, then transfer start and stop
 * detection. The two steps share the flags _isTransferActive, _initialized, _isTransferFinished
 * and _isPrinting, and EnableButtons turns them into button state. Initialize must run before
 * events arrive, because it creates _TransferLogDataList, the preview launcher and the
 * subscription. MBGraphControl must be assigned before Initialize, since InitializeDataItems
 * clears the graph. Stopping a transfer starts a background thread for the CSV step, and Tordatra
 * visibility comes first from an INI file and then from TordatraSupport on every event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using log4net;
using ICSharpCode.SharpZipLib.Zip;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using System.Runtime.InteropServices;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// INotifyPropertyChanged is implemented by hand. The public setters below only store values,
    /// so the view is told of a change only when a method calls OnPropertyChanged with that
    /// property's exact name.
    /// </summary>
    public class MarineBunkerMonitorViewModel : INotifyPropertyChanged
    {
        #region Properties

        #region ViewProperties

        /// <summary>
        /// Holds one group model per child of the Layout element. Initialize clears and refills
        /// this instance rather than replacing it, so a view bound to it sees the rebuilt groups.
        /// </summary>
        private ObservableCollection<MarineBunkerMonitorGroupModel> _GroupCollection = new ObservableCollection<MarineBunkerMonitorGroupModel>();
        private MarineBunkerGraphControl _MBGraphControl;

        /// <summary>
        /// Assigning a new collection raises no PropertyChanged, so a bound view keeps showing the
        /// old instance.
        /// </summary>
        public ObservableCollection<MarineBunkerMonitorGroupModel> GroupCollection
        {
            get { return _GroupCollection; }
            set { _GroupCollection = value; }
        }

        /// <summary>
        /// Every graph operation in this class goes through this control: ClearGraph, Update,
        /// PrintGraph and MainTitle. Several of them run without a null check, so the control has
        /// to be set before Initialize or before any event is handled.
        /// </summary>
        public MarineBunkerGraphControl MBGraphControl
        {
            get { return _MBGraphControl; }
            set { _MBGraphControl = value; }
        }

        private IMBGraphControl _GraphControl;

        public IMBGraphControl GraphControl
        {
            get { return _GraphControl; }
            set { _GraphControl = value; }
        }

        private MarineBunkerMonitorGroupModel groupModel;

        public MarineBunkerMonitorGroupModel GroupModel
        {
            get { return groupModel; }
            set { groupModel = value; }
        }

        private ItemValueResultCollection _ResultCollection;

        public ItemValueResultCollection ResultCollection
        {
            get { return _ResultCollection; }
            set { _ResultCollection = value; }
        }

        /// <summary>
        /// This setter and the setters below only write their backing fields. EnableButtons and
        /// EnableTordatraSupport write those fields directly and then raise PropertyChanged
        /// themselves.
        /// </summary>
        public string SynchronizingInfo
        {
            get { return _SynchronizingInfo; }
            set { _SynchronizingInfo = value; }
        }

        public bool IsEnablePrintGraph
        {
            get { return _IsEnablePrintGraph; }
            set { _IsEnablePrintGraph = value; }
        }

        public bool IsEnablePrintTicket
        {
            get { return _IsEnablePrintTicket; }
            set { _IsEnablePrintTicket = value; }
        }

        public bool IsEnablePreview
        {
            get { return _IsEnablePreview; }
            set { _IsEnablePreview = value; }
        }

        public Visibility VisiblePrintGraph
        {
            get { return _VisiblePrintGraph; }
            set { _VisiblePrintGraph = value; }
        }

        public Visibility VisiblePrintReport
        {
            get { return _VisiblePrintReport; }
            set { _VisiblePrintReport = value; }
        }

        public Visibility VisiblePrintTicket
        {
            get { return _VisiblePrintTicket; }
            set { _VisiblePrintTicket = value; }
        }

        public Visibility VisibleTordatraSupport
        {
            get { return _VisibleTordatraSupport; }
            set { _VisibleTordatraSupport = value; }
        }

        public bool IsEnableTordatraSupport
        {
            get { return _IsEnableTordatraSupport; }
            set { _IsEnableTordatraSupport = value; }
        }

        /// <summary>
        /// The view shows "--------" here after Initialize and whenever MonitorTransferReset
        /// detects a new transfer. This value is kept apart from
        /// _BunkerTordatraInfo.Nominationnumber, which UpdateBunkerTordatraInfo sets.
        /// </summary>
        public string Nominationnumber
        {
            get { return _Nominationnumber; }
            set { _Nominationnumber = value; }
        }

        /// <summary>
        /// Names of subscription items that OnDeviceSubscribe routes to MonitorTransferReset. The
        /// list stays null until Initialize, so an event that arrives earlier throws inside
        /// OnDeviceSubscribe and is dropped.
        /// </summary>
        private List<string> _TransferLogDataList;
        private String[] _GraphItems;

        #endregion ViewProperties

        #region ModelProperties

        /// <summary>
        /// Item collections built by InitializeDataItems from two fixed lists of names; both are
        /// rebuilt on every Initialize.
        /// </summary>
        private ItemCollection _historyLogItemToReadCollection;
        private ItemCollection _actualLogItemToReadCollection;
        private DeviceDateTimeFormatter _deviceDateTimeFormatter;
        /// <summary>
        /// The eight-column schema is added in InitializeDataItems. Item values and units are held
        /// as strings whatever their device type, and only RTCTime and TransferTime are typed.
        /// </summary>
        private DataTable _slidingDataTable;
        private MarineBunkerPreviewLauncher _previewLauncher;
        int MBRECORDCOUNT = 5;
        /// <summary>
        /// Both times start as DateTime.MinValue. GetSlidingDataPosition measures the window as
        /// current time minus start time against a 30-minute threshold.
        /// </summary>
        private DateTime   _slidingStartTime = new DateTime();
        private DateTime _slidingCurrentTime = new DateTime();
        private SlidingProcess _slidingProcess;
        private SlidingPosition _slidingPosition;
        /// <summary>
        /// The three statuses form a window over the last three mass-flow samples, oldest first.
        /// UpdateSlidingPosition shifts the window and maps its pattern to a SlidingPosition.
        /// </summary>
        private MassFlowStatus _firstMassFlowStatus;
        private MassFlowStatus _nextMassFlowStatus;
        private MassFlowStatus _currentMassFlowStatus;
        private SlidingThread _slidingThread;

        /// <summary>
        /// Starting at -1 means the first BunkerBOL reading of 0 or more differs from this value
        /// and is also greater than it.
        /// </summary>
        private int _previousBOLNumber = -1;
        private int _currentResetTime = 0;

        /// <summary>
        /// Set to true when MonitorTransferReset detects a transfer start, and set back to false by
        /// StopTransfer. While it is true, a new start is not detected.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// While this flag is true, MonitorTransferReset skips all of its reads and checks.
        /// </summary>
        private bool _isDBSyncThreadActive = false;
        private bool _isTransferFinished = false;
        /// <summary>
        /// Gates graph updates in UpdateGraphPloting and the stop check in MonitorTransferReset;
        /// StopTransfer clears it.
        /// </summary>
        private bool _isTransferActive = false;
        /// <summary>
        /// Set before PrintReport and then overwritten with the launcher's Print result. While it
        /// stays true, EnableButtons prints the report again on each event, or keeps the report and
        /// graph visibilities unchanged when the transfer is not finished.
        /// </summary>
        private bool _isPrinting = false;

        private bool _IsEnablePrintGraph = false;
        private bool _IsEnablePrintTicket = false;
        private bool _IsEnablePreview = false;

        //Visibilty of Buttons at runtime
        private Visibility _VisiblePrintGraph = Visibility.Visible;
        /// <summary>
        /// These defaults apply until EnableButtons or EnableTordatraSupport first runs.
        /// </summary>
        private Visibility _VisiblePrintReport = Visibility.Visible;
        private Visibility _VisiblePrintTicket = Visibility.Visible;
        private Visibility _VisibleTordatraSupport = Visibility.Visible;

        /// <summary>
        /// Update and Initialize each replace this object. UpdateGraphPloting copies symbols and
        /// paths into it on every event, UpdateBunkerTordatraInfo sets its names, and the CSV
        /// thread reads it.
        /// </summary>
        private BunkerTordatraInfo _BunkerTordatraInfo = null;
        private string _TransferCode;


        

        #endregion ModelProperties

        #region LocalProperties

        private IResourceProvider StringProvider;
        private ClientNDDADevice Device;
        private IEventAggregator EventAggregator;
        private IUnityContainer Container;
        /// <summary>
        /// The dependency field and _SynchronizingInfo are declared on one line; _SynchronizingInfo
        /// starts empty and nothing in this class updates it.
        /// </summary>
        private IDeviceWidget DeviceWidget; private string _SynchronizingInfo = String.Empty;
        protected IDeviceDataSubscription _widgetSubscription;
        private bool _IsEnableTordatraSupport = true;
        private string _Nominationnumber = String.Empty;
        /// <summary>
        /// Assigned as the PublishingInterval each time VariablesCollectionModified adds an item.
        /// </summary>
        private int _PublishingRate = 10;

        /// <summary>
        /// Initialize replaces the subscription behind this property. A caller that kept the
        /// earlier instance holds one that has been removed from the device.
        /// </summary>
        public IDeviceDataSubscription WidgetSubscription
        {
            get { return _widgetSubscription; }
        }



        #endregion LocalProperties

        #endregion Properties

        #region Constructor
        /// <summary>
        /// The constructor only stores the dependencies. Nothing is subscribed, built or read until
        /// Initialize or Update is called.
        /// </summary>
        public MarineBunkerMonitorViewModel(ClientNDDADevice device, IResourceProvider stringProvider, IEventAggregator eventAggregator, IUnityContainer container, IDeviceWidget deviceWidget)
        {
            Device = device;
            StringProvider = stringProvider;
            EventAggregator = eventAggregator;
            Container = container;
            DeviceWidget = deviceWidget;
        }
        #endregion

        #region Methods

        #region log

        private ILog log = LogManager.GetLogger(typeof(MarineBunkerMonitorViewModel));
        #endregion log

        /// <summary>
        /// Runs only the subscription half of Initialize. It creates a new subscription and adds
        /// every layout variable, but it builds no groups, creates no item lists and leaves any
        /// earlier subscription on the device. Exceptions are swallowed without logging.
        /// </summary>
        public void Initialize1()
        {
            try
            {
                _widgetSubscription = Device.CreateSubscription();
                if (_widgetSubscription != null)
                {
                    // The fresh subscription is unsubscribed before handlers and items are
                    // attached; each item added later calls Subscribe again.
                    _widgetSubscription.Unsubscribe();
                }

                _widgetSubscription.DeviceSubscriptionEvent += subscription_DeviceSubscriptionEvent;

                WidgetDefinition widgetDefinition = Device.DeviceConfiguration.GetWidgetDefinition("MarineBunkerMonitorViewWidget");
                // The layout nests two Layout elements, then group elements, then variable
                // elements. Each variable element's Name is used as the device item name.
                foreach (IConfigurationElement iconfigElement in widgetDefinition.GetElement("Layout").GetElement("Layout").Children)
                {
                    ElementDefinition groupElement = (ElementDefinition)iconfigElement;
                    foreach (IConfigurationElement iconfigElements in groupElement.Children)
                    {
                        ElementDefinition variableElement = (ElementDefinition)iconfigElements;
                        VariablesCollectionModified(variableElement.Name, true);
                    }
                }
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Adding an item also adds its unit item when the item definition has a Unit element, then
        /// re-applies the interval, registers the subscription with the device and subscribes. This
        /// happens once per variable, so a layout with 12 variables calls AddSubscription and
        /// Subscribe 12 times on the same object. Removing an item only drops that item.
        /// </summary>
        private void VariablesCollectionModified(string itemName, bool isAdded)
        {
            if (isAdded)
            {
                _widgetSubscription.AddItem(new ProLink.Core.Item(new ItemIdentifier(itemName)));
                DataItemDefinition itemDefinition = Device.GetDataItemDefinition(itemName);
                if (itemDefinition != null)
                {
                    // The Unit element's Value names another device item that carries the unit.
                    // The ContainsItem check means that when two variables share the same unit
                    // item, it is added once.
                    if (((ConfigurationElement)itemDefinition).ContainsElement("Unit"))
                    {
                        ElementDefinition unit = ((ConfigurationElement)itemDefinition).GetElement("Unit") as ElementDefinition;
                        if (unit != null && !_widgetSubscription.ContainsItem(unit.Value))
                        {
                            _widgetSubscription.AddItem(new ProLink.Core.Item(unit.Value));
                        }
                    }
                }

                _widgetSubscription.PublishingInterval = _PublishingRate;
                Device.AddSubscription(_widgetSubscription);
                _widgetSubscription.Subscribe();
            }
            else
            {
                _widgetSubscription.RemoveItem(itemName);
            }
        }


        void subscription_DeviceSubscriptionEvent(Object sender, SubscriptionEvent eventArgs)
        {
            OnDeviceSubscribe(eventArgs);
        }

        /// <summary>
        /// Every result goes into the plotting collection, and results named in
        /// _TransferLogDataList also go into the second collection for MonitorTransferReset. Any
        /// exception, such as a null list or graph control, drops the whole event silently.
        /// </summary>
        public void OnDeviceSubscribe(SubscriptionEvent eventArgs)
        {
            try
            {
                ItemValueResultCollection itemsValueResult = new ItemValueResultCollection();
                ItemValueResultCollection transferLogItems = new ItemValueResultCollection();
                foreach (ItemValueResult itemValueResult in eventArgs.ItemValueResultCollection)
                {
                    itemsValueResult.Add(itemValueResult);
                    // Because of the else-if, an item that is in the transfer-log list is never
                    // tested as the header item.
                    if (_TransferLogDataList.Contains(itemValueResult.Name))
                        transferLogItems.Add(itemValueResult);
                    else if(itemValueResult.Name == "HeaderLine1_Str22" && itemValueResult.Value !=null)
                    {
                        // A header value of ABC gives the graph title "Bunker Profile -ABC".
                        string mainTitle = "Bunker Profile -" + itemValueResult.Value;
                        _MBGraphControl.MainTitle = mainTitle;
                    }

                }

                // Plotting runs before transfer tracking, so the button state computed for this
                // event uses the flags as they were before any StopTransfer that
                // MonitorTransferReset triggers.
                UpdateGraphPloting(itemsValueResult);
                MonitorTransferReset(transferLogItems);
            }
            catch (Exception exception)
            {
            }
        }


        #region InitializeAndUpdateMarineBunkerWidget


        /// <summary>
        /// Starts from a fresh Tordatra info object and rebuilds everything through Initialize. Any
        /// exception is swallowed.
        /// </summary>
        public void Update()
        {
            try
            {
                _BunkerTordatraInfo = new BunkerTordatraInfo();
                Initialize();
            }
            catch (Exception exception)
            {

            }
        }

        /// <summary>
        /// For each subscription message received from widgetSubscription, the ploting update method is called.//
        /// </summary>
        /// <param name="itemValueResultCollection">subscription items</param>
        private void UpdateGraphPloting(ItemValueResultCollection itemValueResultCollection)
        {
            try
            {
                // This object is replaced through the out parameter. Only five fields are copied
                // from it, so the nomination number and file names already set by
                // UpdateBunkerTordatraInfo survive each event.
                BunkerTordatraInfo printBunkerTordatraInfo = new BunkerTordatraInfo();
                if (_TordatraSupport != null)
                {
                    // The boolean returned by TordatraSupport sets the Ticket and Tordatra button
                    // visibility again on every event.
                    OnEnableTordatraSupport(_TordatraSupport.InitializeTordatraSupportInfo(out printBunkerTordatraInfo));
                    _BunkerTordatraInfo.DecimalGroupingSymbol = printBunkerTordatraInfo.DecimalGroupingSymbol;
                    _BunkerTordatraInfo.DecimalSymbol = printBunkerTordatraInfo.DecimalSymbol;
                    _BunkerTordatraInfo.TordatraSection = printBunkerTordatraInfo.TordatraSection;
                    _BunkerTordatraInfo.TordatraFile = printBunkerTordatraInfo.TordatraFile;
                    _BunkerTordatraInfo.OutputPath = printBunkerTordatraInfo.OutputPath;
                }
                

                // The graph receives values only during an active transfer. If the graph control
                // is null at that point, the method logs and returns before EnableButtons and the
                // print check run.
                if (_isTransferActive)
                {
                    if(_MBGraphControl==null)
                    {
                        log.Error("Unable to update the value");
                        return;
                    }
                    if (_MBGraphControl!=null)
                        _MBGraphControl.Update(itemValueResultCollection);

                }
                // Runs on every event and reads MassTotal, MassFlowRate and the DI and world area
                // values from the device each time.
                EnableButtons();
                // 255 is treated as the reset flag. Any other print index starts a report print
                // and is set back to 255, so the next event does not print it again.
                int resetFlag = 255;
                int printIndex = 0;
                // The print index is taken from the event when the event carries it; otherwise it
                // is read from the device. An empty event therefore always causes a device read.
                if (itemValueResultCollection.Count == 0 || !itemValueResultCollection.Contains("BunkerLogIndexPrint"))
                {
                    printIndex = Device.ReadValue<int>("BunkerLogIndexPrint");
                }
                else
                {
                    printIndex = Convert.ToInt32(itemValueResultCollection["BunkerLogIndexPrint"].Value);
                }
                
                if (printIndex != resetFlag)
                {
                    object oldvalue = null;
            
                    // When printIndex is 3 and BunkerLogIndex holds 7, the writes are 1, then 7,
                    // then 255 to BunkerLogIndexPrint. The reset write comes last, so the next
                    // event reads 255 and does not print again.
                    Device.Read("BunkerLogIndex", out oldvalue);
                    StatusCode statusCode = SetHistoricalTransferLog("BunkerLogIndex", 1);
                    StatusCode.IsGood(statusCode);
                    SetHistoricalTransferLog("BunkerLogIndex", oldvalue);
                    SetHistoricalTransferLog("BunkerLogIndexPrint", resetFlag);

                    // PrintReport overwrites this flag with the launcher's result, so it stays
                    // true only while Print reports true.
                    _isPrinting = true;
                    PrintReport();
                }

            }
            catch (Exception ex)
            {
                log.Error("Unable to update the value", ex);
            }
        }

        /// <summary>
        /// BunkerBOL, MassTotal and MassFlowRate are read from the device, while RTC_Seconds and
        /// BunkerResetTime come from the event's transfer-log items. A rise in BunkerBOL during an
        /// active, initialized transfer stops it. A positive MassTotal with a BunkerBOL different
        /// from the last one starts a new transfer while none is initialized.
        /// </summary>
        private void MonitorTransferReset(ItemValueResultCollection itemValueResultCollection)
        {
            try
            {
                if (!_isDBSyncThreadActive)
                {
                    int currentBOLNumber = 0;
                    object BOLNumbervalue = null;
                    Device.Read("BunkerBOL", out BOLNumbervalue);
                    if (BOLNumbervalue != null)
                    {
                        currentBOLNumber = Convert.ToInt32(BOLNumbervalue);
                    }
                    double massTotal = 0.0;
                    object massTotalvalue = null;
                    Device.Read("MassTotal", out massTotalvalue);
                    if (massTotalvalue != null)
                    {
                        massTotal = Convert.ToDouble(massTotalvalue);
                    }
                    double vmf = 0.0;
                    object vmfvalue = null;
                    Device.Read("MassFlowRate", out vmfvalue);
                    if (vmfvalue != null)
                    {
                        vmf = Convert.ToDouble(vmfvalue);
                    }

                    int rtcseconds = 0;
                    if (itemValueResultCollection["RTC_Seconds"].Value != null)
                    {
                        rtcseconds = Convert.ToInt32(itemValueResultCollection["RTC_Seconds"].Value);
                    }


                    int resettime = 0;
                    if (itemValueResultCollection["BunkerResetTime"].Value != null)
                    {
                        resettime = Convert.ToInt32(itemValueResultCollection["BunkerResetTime"].Value);
                    }

                    // The stop check runs before the start check, so one event can do both. With a
                    // previous BOL of 5, a current BOL of 6 and MassTotal 40, StopTransfer runs
                    // and clears _initialized. The next block then sees 6 differ from 5 and starts
                    // a new transfer with BOL 6.
                    if (currentBOLNumber > _previousBOLNumber && _initialized && _isTransferActive)
                    {
                        StopTransfer();
                    }

                    // Starting a transfer clears the graph, re-enables Tordatra support, resets
                    // the shown nomination number and records the BOL, so the same BOL cannot
                    // start a transfer twice.
                    if (massTotal > 0 && !_initialized && currentBOLNumber != _previousBOLNumber)
                    {

                        _MBGraphControl.ClearGraph();
                        _IsEnableTordatraSupport = true;
                        OnPropertyChanged("IsEnableTordatraSupport");

                        _Nominationnumber = "--------";
                        OnPropertyChanged("Nominationnumber");
                        _previousBOLNumber = currentBOLNumber;
                        _initialized = true;
                    }
                }

            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one shows errors to the user in a message box
                // instead of logging them.
                ProlinkMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// This method initializes the data item collection
        /// </summary>
        public void Initialize()
        {
            try
            {
                
                _BunkerTordatraInfo = new BunkerTordatraInfo();
                // Preview and PrintReport use this launcher, so both need Initialize to have
                // reached this line.
                _previewLauncher = new MarineBunkerPreviewLauncher(Device, StringProvider, Container, EventAggregator);
                _GraphItems = new String[] {
                                                    "MassFlowRate",
                                                    "Temperature",
                                                    "TempAPICorrectedDensity",
                                                    "DriveGain"
                                                };

                // MonitorTransferReset reads RTC_Seconds and BunkerResetTime by name from the
                // collection built from this list.
                _TransferLogDataList = new List<string>(new string[] {
                                                    "PPIPrintButtonStatus",
                                                    "RTC_Seconds",
                                                    "BunkerResetTime"
                                                });

                // This call clears the graph and runs EnableButtons. If _MBGraphControl is null,
                // it throws, the catch logs the error, and the groups and the subscription are not
                // rebuilt.
                InitializeDataItems();

                _Nominationnumber = "--------";
                OnPropertyChanged("Nominationnumber");

                // A non-numeric INI value throws here, and the catch below logs it, so the
                // groups and the subscription are then never created.
                InitializeTordatraSupportInfo();

                // Clearing first keeps a repeated Initialize from duplicating the groups.
                _GroupCollection.Clear();
                
                WidgetDefinition widgetDefinition = Device.DeviceConfiguration.GetWidgetDefinition("MarineBunkerMonitorViewWidget");
                foreach (IConfigurationElement iconfigElement in widgetDefinition.GetElement("Layout").GetElement("Layout").Children)
                {
                    ElementDefinition groupElement = (ElementDefinition)iconfigElement;
                    // The label is translated in place on the configuration element, and the next
                    // Initialize reads that same element again.
                    groupElement.Label = StringProvider.GetString(groupElement.Label);
                    MarineBunkerMonitorGroupModel monitorGroupModel = new MarineBunkerMonitorGroupModel(DeviceWidget, Device, groupElement, StringProvider);
                    monitorGroupModel.Update();
                    _GroupCollection.Add(monitorGroupModel);
                }

                // The old handler is detached and the old subscription removed from the device
                // before a new one is made, so events are not delivered twice.
                if (_widgetSubscription != null)
                {
                    _widgetSubscription.DeviceSubscriptionEvent -= subscription_DeviceSubscriptionEvent;
                    Device.RemoveSubscription(_widgetSubscription);
                }

                _widgetSubscription = Device.CreateSubscription();
                if (_widgetSubscription != null)
                {
                    _widgetSubscription.Unsubscribe();
                }

                _widgetSubscription.DeviceSubscriptionEvent += subscription_DeviceSubscriptionEvent;

                // The layout is walked a second time, now to subscribe each variable, after all
                // groups exist.
                foreach (IConfigurationElement iconfigElement in widgetDefinition.GetElement("Layout").GetElement("Layout").Children)
                {
                    ElementDefinition groupElement = (ElementDefinition)iconfigElement;
                    foreach (IConfigurationElement iconfigElements in groupElement.Children)
                    {
                        ElementDefinition variableElement = (ElementDefinition)iconfigElements;
                        VariablesCollectionModified(variableElement.Name, true);
                    }
                }
            }
            catch (Exception exception)
            {
                log.Error("Unable to initialize the widget", exception);
            }
        }
        #endregion InitializeMarineBunkerWidget

        #region CreateDataItems & CheckDataBase

        /// <summary>
        /// This method initializes the data item collection
        /// </summary>
        public void InitializeDataItems()
        {
            // These names are turned into Items in _historyLogItemToReadCollection in the same
            // order.
            string[] historyLogItemToReadList = {
                                                        "700HartDevID_700",
                                                        "ResetTime",
                                                        "PrintTime",
                                                        "MassTotal",
                                                        "MassInventory",
                                                        "AverageTemperature",
                                                        "APIAvgCorrectedDensity",
                                                        "PercentMaxAerationLimit",
                                                        "ActiveAlarmsDuringTicket",
                                                        "AerationLimitExceeded",
                                                        "MinimumMeasuredQuantityExceeded",
                                                        "NoPowerInterrupt",
                                                        "OverallOIMLRPassed",
                                                        "BunkerBOL",
                                                        "BunkerLogIndex"
                                                        };

            // These names are turned into Items in _actualLogItemToReadCollection.
            string[] actualLogItemToReadList = {
                                                        "700HartDevID_700",
                                                        "ResetTime",
                                                        "RTC_Seconds",
                                                        "MassFlowRate",
                                                        "APIAvgCorrectedDensity",
                                                        "Temperature",
                                                        "DriveGain",
                                                        "MassTotal",
                                                        "MassInventory",
                                                        "VolumeFlowRate",
                                                        "LiveZero",
                                                        "RawTubeFrequency",
                                                        "LeftPickoffVoltage",
                                                        "RightPickoffVoltage",
                                                        "PercentMaxAerationLimit"
                                                        };

            _historyLogItemToReadCollection = new ItemCollection();

            foreach (string item in historyLogItemToReadList)
            {
                _historyLogItemToReadCollection.Add(new ProLink.Core.Item(item));
            }

            _actualLogItemToReadCollection = new ItemCollection();

            foreach (string item in actualLogItemToReadList)
            {
                _actualLogItemToReadCollection.Add(new ProLink.Core.Item(item));
            }

            // The table is replaced on every call, so any rows collected earlier are discarded.
            _slidingDataTable = new DataTable();
            _slidingDataTable = new DataTable();
            _slidingDataTable.Columns.Add("TransferCode", typeof(String));
            _slidingDataTable.Columns.Add("RTCTime", typeof(Int32));
            _slidingDataTable.Columns.Add("TransferTime", typeof(DateTime));
            _slidingDataTable.Columns.Add("ItemName", typeof(String));
            _slidingDataTable.Columns.Add("ItemValue", typeof(String));
            _slidingDataTable.Columns.Add("ItemUnitName", typeof(String));
            _slidingDataTable.Columns.Add("ItemUnitValue", typeof(String));
            _slidingDataTable.Columns.Add("ItemFixedUnit", typeof(String));

            _deviceDateTimeFormatter = new DeviceDateTimeFormatter();

            // This call throws when MBGraphControl has not been assigned, which aborts the rest of
            // Initialize.
            _MBGraphControl.ClearGraph();
            HistoricalTransferLogsynchronization();
            EnableButtons();
        }

        public void HistoricalTransferLogsynchronization()
        {
        }

        /// <summary>
        /// This method writes the value to the device variable.
        /// </summary>
        /// <param name="nddaName">nadda name</param>
        /// <param name="value">value</param>
        /// <returns>status code</returns>
        private StatusCode SetHistoricalTransferLog(string nddaName, object value)
        {
            StatusCode statusCode;
            statusCode = Device.Write(nddaName, value);
            return statusCode;
        }


        #endregion CreateDataItems

        #region EnableButtons
        /// <summary>
        /// The print graph button is enabled during or after a transfer, and preview only after
        /// one. Collapsed removes a button from the layout, and Hidden keeps its space. If a device
        /// read throws, the catch swallows it, and the fields already changed in this call are left
        /// without any notification.
        /// </summary>
        private void EnableButtons()
        {
            try
            {
                _IsEnablePrintGraph = (_isTransferFinished || _isTransferActive);
                _IsEnablePreview = _isTransferFinished;
                if (_isTransferFinished)
                {
                    _VisiblePrintGraph = Visibility.Collapsed;
                    _VisiblePrintReport = Visibility.Visible;

                    // When a print is still pending, the report prints again on each event until
                    // the launcher's Print returns false.
                    if (_isPrinting)
                    {
                        _isPrinting = true;
                        PrintReport();
                    }
                }
                else
                {
                    // While a print is pending, the report button stays visible even though the
                    // transfer is not finished.
                    if(!_isPrinting)
                    {
                    _VisiblePrintReport = Visibility.Collapsed;
                    _VisiblePrintGraph = Visibility.Visible;
                }
                }

                double massTotal = Device.ReadValue<double>("MassTotal");
                double vmf = Device.ReadValue<double>("MassFlowRate");

                bool diCheckForStartAndStop =IsDIAssignedForStartStopTotal();
                bool diCheckForOIMLWorldArea = IsOIMLAssignedForWorldAreaCode();
                bool diCheckForPPIEnableFunction = diCheckForOIMLWorldArea ? diCheckForStartAndStop : false;

                // Because && binds tighter than ||, this reads as (flow rate exactly 0 and
                // MassTotal above 0) or (DI start/stop assigned and world area code 1). For
                // example, flow 0 with MassTotal 50 enables the ticket, and flow 3.2 enables it
                // only when the second condition holds.
                bool isEnabled = vmf.Equals(0.0) && massTotal > 0 || (diCheckForStartAndStop ? diCheckForPPIEnableFunction : false);

                _IsEnablePrintTicket = isEnabled;

                OnPropertyChanged("IsEnablePrintGraph");
                OnPropertyChanged("IsEnablePreview");
                OnPropertyChanged("VisiblePrintReport");
                OnPropertyChanged("VisiblePrintGraph");
                OnPropertyChanged("IsEnablePrintTicket");
                OnPropertyChanged("IsEnableTordatraSupport");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns true when discrete input 1 is on and DIAStartStopAllTotalization is 98, or when
        /// discrete input 2 is on and it is 99. For example, DI1 off, DI2 on and 99 gives true,
        /// while DI1 off and 98 gives false.
        /// </summary>
        private bool IsDIAssignedForStartStopTotal()
        {
            bool isDiOneWriteAvailable = false;
            bool isDiTwoWriteAvailable = false;
            bool isDiForStartTotalAssigned = false;
            bool isDiForStopTotalAssigned = false;

            isDiOneWriteAvailable = Device.ReadValue<bool>("0_DiscreteInput1Status");
            isDiTwoWriteAvailable = Device.ReadValue<bool>("1_DiscreteInput2Status");

            int diAllTotalsValue = -1;
            diAllTotalsValue = Device.ReadValue<int>("DIAStartStopAllTotalization");
            int diStartAllTotalValue = 98;
            int diStopAllTotalValue = 99;

            isDiForStartTotalAssigned = diAllTotalsValue == diStartAllTotalValue ? true : false;
            isDiForStopTotalAssigned = diAllTotalsValue == diStopAllTotalValue ? true : false;

            if (!isDiOneWriteAvailable || !isDiForStartTotalAssigned)
            {
                if (isDiTwoWriteAvailable == false || isDiForStopTotalAssigned == false)
                    return false;
                else
                    return true;

            }
            else
                return true;
        }

        /// <summary>
        /// Only a WorldAreaCode of 1 counts; every other value returns false.
        /// </summary>
        private bool IsOIMLAssignedForWorldAreaCode()
        {
            int wowrldArea = -1;
            wowrldArea = Device.ReadValue<int>("WorldAreaCode");

            bool isOIMLAssigned = wowrldArea == 1 ? true : false;

            return isOIMLAssigned;
        }

        #endregion EnableButtons

        #region StopTransfer

        /// <summary>
        /// This method stops the current transfer
        /// </summary>
        public void StopTransfer()
        {
            // Tordatra support is switched off before the flags change, so the view reflects it
            // immediately.
            _IsEnableTordatraSupport = false;
            OnPropertyChanged("IsEnableTordatraSupport");
            // The sliding position is forced to End and evaluated synchronously on the calling
            // thread before the flags change.
            _slidingPosition = SlidingPosition.End;
            SlidingDataThread();

            // These three flags move EnableButtons to the report view on the next event and let
            // MonitorTransferReset detect the next transfer start.
            _isTransferFinished = true;
            _isTransferActive = false;
            _initialized = false;

            // The flags are set before the thread starts because CreateTransferLogDataCSVFile
            // returns at once unless _isTransferFinished is true. The thread is a background STA
            // thread, so it does not keep the process alive.
            Thread thread = new Thread(CreateTransferLogDataCSVFile);
            thread.IsBackground = true;
            thread.ApartmentState = ApartmentState.STA;
            thread.Start();
        }

        #endregion StopTransfer

        #region SlidingMassFlowThread

        /// <summary>
        /// Called synchronously from StopTransfer, and on a background thread from
        /// SaveCollectedSlidingData.
        /// </summary>
        private void SlidingDataThread()
        {
            GetSlidingDataPosition();
        }

        /// <summary>
        /// This method set the sliding data position
        /// </summary>
        private void GetSlidingDataPosition()
        {
            // The branch follows _slidingPosition, which StopTransfer or UpdateSlidingPosition
            // sets. For example, with a start at 10:00 and a current time of 10:20, the window is
            // 20 minutes, so the Middle branch returns early.
            if (SlidingPosition.End == _slidingPosition)
            {
                TimeSpan ts = _slidingCurrentTime - _slidingStartTime;
                ts = _slidingCurrentTime - _slidingStartTime;
                if (ts.TotalMinutes > 30)
                {
                    _slidingCurrentTime.Subtract(new TimeSpan(0, 30, 0));
                }

                DateTime _slidingEndTime = DateTime.Now;
            }
            else if (SlidingPosition.Middle == _slidingPosition)
            {
                TimeSpan ts = _slidingCurrentTime - _slidingStartTime;

                if (ts.TotalMinutes <= 30)
                {
                    DateTime _slidingEndTime = DateTime.Now;
                    return;
                }

                _slidingStartTime.Add(new TimeSpan(0, 30, 0));
                _slidingCurrentTime.Subtract(new TimeSpan(0, 30, 0));
                DateTime slidingEndTime = DateTime.Now;
            }
            else if (SlidingPosition.Start == _slidingPosition)
            {
                TimeSpan ts = _slidingCurrentTime - _slidingStartTime;
                if (ts.TotalMinutes > 30)
                {
                    _slidingStartTime.Add(new TimeSpan(0, 30, 0));
                }

                DateTime _slidingEndTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Runs on the background thread started by StopTransfer. It does nothing unless the
        /// transfer is finished and Tordatra info exists.
        /// </summary>
        private void CreateTransferLogDataCSVFile()
        {
            if (!_isTransferFinished || _BunkerTordatraInfo == null)
            {
                return;
            }

            // GenerateFileName may rename the nomination number and CsvFileName when the file
            // already exists, so outputFile is built afterwards from the adjusted CsvFileName.
            string fileName = GenerateFileName(_BunkerTordatraInfo);
            string outputFile = _BunkerTordatraInfo.OutputPath + "\\" + _BunkerTordatraInfo.CsvFileName;
        }

        /// <summary>
        /// When OutputPath\CsvFileName already exists, the nomination number gets a numeric suffix
        /// and the method recurses until the name is free: ABC becomes ABC_2, and ABC_2 becomes
        /// ABC_3. ZipFileName then follows the final nomination number. A non-numeric part after
        /// the first underscore, as in A_B, makes Convert.ToInt32 throw.
        /// </summary>
        string GenerateFileName(BunkerTordatraInfo bunkerTordatraInfo)
        {
            string fileName = bunkerTordatraInfo.OutputPath + "\\" + bunkerTordatraInfo.CsvFileName;

            if (File.Exists(fileName))
            {
                if (bunkerTordatraInfo.Nominationnumber.Contains("_"))
                {
                    string[] nominationnumber = bunkerTordatraInfo.Nominationnumber.Split('_');
                    string fileExtension = (Convert.ToInt32(nominationnumber[1]) + 1).ToString();
                    bunkerTordatraInfo.Nominationnumber = nominationnumber[0] + "_" + fileExtension;


                    bunkerTordatraInfo.CsvFileName = bunkerTordatraInfo.Nominationnumber + ".csv";
                    GenerateFileName(bunkerTordatraInfo);
                }
                else
                {
                    bunkerTordatraInfo.Nominationnumber = bunkerTordatraInfo.Nominationnumber + "_" + 2;
                    bunkerTordatraInfo.CsvFileName = bunkerTordatraInfo.Nominationnumber + ".csv";
                    GenerateFileName(bunkerTordatraInfo);
                
                }

            }

            bunkerTordatraInfo.ZipFileName = bunkerTordatraInfo.Nominationnumber + ".zip";
            return fileName;
        }

        /// <summary>
        /// Creates the archive at OutputPath\ZipFileName holding the CSV file, using the file names
        /// that GenerateFileName settled on. SharpZipLib writes the added entry only when
        /// CommitUpdate runs, and Close then releases the archive file.
        /// </summary>
        private void CreateTransferLogDataZipFile(BunkerTordatraInfo bunkerTordatraInfo)
        {
            string fileName = bunkerTordatraInfo.OutputPath + "\\" + bunkerTordatraInfo.CsvFileName;
            string zipTo = bunkerTordatraInfo.OutputPath + "\\" + bunkerTordatraInfo.ZipFileName;

            ZipFile file = ZipFile.Create(zipTo);
            file.BeginUpdate();
            file.Add(fileName);
            file.CommitUpdate();
            file.Close();
        }

        /// <summary>
        /// Zero, Zero, NonZero maps to End; Zero, NonZero, Zero maps to Start; and NonZero, Zero,
        /// NonZero maps to Middle. Any other pattern, including the first calls while the window
        /// still holds default values, leaves _slidingPosition unchanged.
        /// </summary>
        private void UpdateSlidingPosition(MassFlowStatus currentMassFlowStatus)
        {
            _firstMassFlowStatus = _nextMassFlowStatus;
            _nextMassFlowStatus = _currentMassFlowStatus;
            _currentMassFlowStatus = currentMassFlowStatus;

            if ((_firstMassFlowStatus == MassFlowStatus.Zero &&
               _nextMassFlowStatus == MassFlowStatus.Zero &&
               _currentMassFlowStatus == MassFlowStatus.NonZero))
            {
                _slidingPosition = SlidingPosition.End;
            }
            else if ((_firstMassFlowStatus == MassFlowStatus.Zero &&
                    _nextMassFlowStatus == MassFlowStatus.NonZero &&
                    _currentMassFlowStatus == MassFlowStatus.Zero))
            {
                _slidingPosition = SlidingPosition.Start;
            }
            else if ((_firstMassFlowStatus == MassFlowStatus.NonZero &&
                    _nextMassFlowStatus == MassFlowStatus.Zero &&
                    _currentMassFlowStatus == MassFlowStatus.NonZero))
            {
                _slidingPosition = SlidingPosition.Middle;
            }
        }

        /// <summary>
        /// Runs the same position evaluation as StopTransfer, but on a background thread that does
        /// not keep the process alive.
        /// </summary>
        private void SaveCollectedSlidingData()
        {
            Thread thread = new Thread(SlidingDataThread);
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion SlidingMassFlowThread

        #region PrintRegion

        /// <summary>
        /// This method print the grpah.
        /// </summary>
        public void PrintGraph()
        {

            // The ticket count comes from the configuration collection registered in the container
            // under that name, and falls back to a device read when the collection lacks it. A
            // count of 2 prints the graph twice, and a count of 0 or less prints nothing.
            ItemValueCollection itemValueCollection = Container.Resolve<ItemValueCollection>("MBConfigurationInformations");
            int PrintNoOfTicket = 0;

            if (!itemValueCollection.Contains("NumberOfTickets"))
            {
                PrintNoOfTicket = Device.ReadValue<int>("NumberOfTickets");
            }
            else
            {
                PrintNoOfTicket = Convert.ToInt32(itemValueCollection["NumberOfTickets"].Value);
            }

            for (int i = 1; i <= PrintNoOfTicket; i++)
            {
                _MBGraphControl.PrintGraph();
            }
        }

        /// <summary>
        /// This method launches the preview dialog
        /// </summary>
        public void Preview()
        {
            _previewLauncher.Preview();
        }
        /// <summary>
        /// This method print the ticket.
        /// </summary>
        public void PrintTicket()
        {
            // Writing 1 to PrintBunkerTicket asks the device to print the ticket. An error status
            // shows the localized rejection message, formatted with the current time and the
            // widget name.
            StatusCode statusCode = Device.Write("PrintBunkerTicket", 1);

            if (StatusCode.IsError(statusCode))
            {
                ProlinkMessageBox.Show(string.Format(StringProvider.GetString("ProlinkTransmitterrejectedValue"), DateTime.Now, StringProvider.GetString("MarineBunker_Monitor")), StringProvider.GetString("ProLinkIII"));
            }
        }

        /// <summary>
        /// This method print the report.
        /// </summary>
        public void PrintReport()
        {
            // The launcher's result is kept so that EnableButtons repeats the print while it is
            // true.
            _isPrinting = _previewLauncher.Print();
        }

        #endregion PrintRegion
        #endregion Methods

        #region TordatraSupport

        #region Tordatra Initialization
        /// <summary>
        /// Imports the Win32 INI reader. It copies at most size characters into retVal and falls
        /// back to def when the key or file is missing.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Created together with the view model, and each UpdateGraphPloting call queries it.
        /// </summary>
        private TordatraSupport _TordatraSupport = new TordatraSupport();

        /// <summary>
        /// Reads section Tordatra, key EnableTordatraSupport from Bunkering.ini in the application
        /// folder. A non-zero integer shows the option. A 0, a missing file or a missing key hides
        /// it.
        /// </summary>
        private void InitializeTordatraSupportInfo()
        {
            string directoryPath = ProLinkPath.ApplicationPath;
            string tordatraIniFilePath = directoryPath + "\\Bunkering.ini";
            Visibility visibleTordatraSupport = Visibility.Hidden;

           

            if (File.Exists(tordatraIniFilePath))
            {
                StringBuilder sb = new StringBuilder(255);
                // The empty default makes a missing key leave the buffer empty, which the length
                // check below treats as hidden.
                GetPrivateProfileString("Tordatra", "EnableTordatraSupport", "", sb, 255, tordatraIniFilePath);
                if (sb.Length > 0)
                {
                    int enableTordatraSupport = Convert.ToInt32(sb.ToString());
                    bool isTordatraSupportEnable = Convert.ToBoolean(enableTordatraSupport);
                    if (isTordatraSupportEnable)
                        visibleTordatraSupport = Visibility.Visible;
                    else
                        visibleTordatraSupport = Visibility.Hidden;
                }
                else
                {
                    visibleTordatraSupport = Visibility.Hidden;
                }
            }

            EnableTordatraSupport(visibleTordatraSupport);
        }

        /// <summary>
        /// Ticket and Tordatra buttons are mutually exclusive. Hidden keeps their layout space.
        /// </summary>
        private void EnableTordatraSupport(Visibility visibleTordatraSupport)
        {
            if (visibleTordatraSupport == Visibility.Visible)
            {
                _VisiblePrintTicket = Visibility.Hidden;
                _VisibleTordatraSupport = Visibility.Visible;
            }
            else
            {
                _VisiblePrintTicket = Visibility.Visible;
                _VisibleTordatraSupport = Visibility.Hidden;
            }

            OnPropertyChanged("VisiblePrintTicket");
            OnPropertyChanged("VisibleTordatraSupport");
        }

        /// <summary>
        /// A null or empty number is replaced by the current date as year, two-digit month and
        /// two-digit day; month 3 and day 5 become 03 and 05. The CSV and zip names follow the
        /// chosen number. _BunkerTordatraInfo must already exist, as Initialize or Update creates
        /// it.
        /// </summary>
        public void UpdateBunkerTordatraInfo(string nominationnumber)
        {
            if(String.IsNullOrEmpty(nominationnumber))
            {
                string year = DateTime.Now.Year.ToString();
                string Month = DateTime.Now.Month.ToString();
                if(Month.Length < 2)
                {
                    Month = "0"+Month;
                }
                string day = DateTime.Now.Day.ToString();
                if (day.Length < 2)
                {
                    day = "0" + day;
                }

                nominationnumber = year + Month + day;
            }
            
            _BunkerTordatraInfo.Nominationnumber = nominationnumber;
            _BunkerTordatraInfo.CsvFileName = nominationnumber + ".csv";
            _BunkerTordatraInfo.ZipFileName = nominationnumber + ".zip";
        }

        #endregion Tordatra Initialization

        #region On PropertyChanged

        /// <summary>
        /// Called on every event from UpdateGraphPloting, so the TordatraSupport result overrides
        /// the visibility read from the INI file.
        /// </summary>
        public void OnEnableTordatraSupport(bool isvisibleTordatraSupport)
        {
            Visibility visibleTordatraSupport = Visibility.Visible;

            if (isvisibleTordatraSupport)
            {
                visibleTordatraSupport = Visibility.Visible;
            }
            else
                visibleTordatraSupport = Visibility.Hidden;

            EnableTordatraSupport(visibleTordatraSupport);
        }

        #endregion OnPropertyChanged

        #endregion TordatraSupport

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed here must match a public property exactly, such as "Nominationnumber",
        /// or the binding is not refreshed. The event is raised on the calling thread.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Members

    }
}
