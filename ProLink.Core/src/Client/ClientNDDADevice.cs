/*
 * Acts as the client-side device object: it reads and writes named items through an IDataSource,
 * copies successful values into named value containers, and resolves features, labels, units,
 * groups and formatters from the loaded device configuration. Initialize must run after Context,
 * Identity and DeviceConfigurationPath are set. It loads the configuration, picks a per-device
 * settings file and starts four loops: a BackgroundWorker, a reader thread, a subscription thread
 * and an include-if thread. The worker drains PublishChangeNotificationQueue into value-changed
 * events and polls communication status. The reader thread runs queued ReadAsync/WriteAsync
 * requests, the subscription thread runs expired subscriptions, and the include-if thread inserts
 * or removes widget controls as feature expressions change. Stop ends those loops and cancels
 * queued requests, and Dispose releases the collections and cached objects.
 */
using CompactContainer = InversionOfControl.CompactContainer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using ProLink.Core.Common.Util;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.UI;
using Wintellect.PowerCollections;
using NLog;
using System.Text;

namespace ProLink.Core.Client
{
	///<summary> Device </summary>
	///<remarks> Description </remarks>
	public class ClientNDDADevice : Device, IDevice, IDisposable
	{
        /// <summary>
        /// ClientNDDADevice constructor
        /// </summary>
        /// <param name="dataSource"></param>
		public ClientNDDADevice( IDataSource dataSource ) 
		{
			// Kept in the base-class field that every Read and Write overload here forwards to;
			// the four-argument Read and Write overloads return Bad early when it is null.
			_DataSource = dataSource;
			
			// Created in the constructor so widgets can be added or cleared before Initialize
			// runs; Dispose later disposes each entry that implements IWidget.
			Widgets = new ObservableCollection<IDeviceWidget>();
		}

        #region Private members
        /// <summary>
        /// 
        /// </summary>
        private const int HART_UNIVERSAL_MODE_SUPPORTED_VER = 66;
        /// <summary>
        /// 
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public bool IsChannelInitial = true;

        /// <summary>
        /// Keyed by group name; HasMonitorGroup, GetMonitorGroup, AddMonitorGroup and
        /// RemoveMonitorGroup all go through it, and Dispose disposes it and sets it to null.
        /// </summary>
        public ValueContainerGroupCollection _MonitorGroupCollection = new ValueContainerGroupCollection();

        /// <summary>
        /// Created and started in Initialize; its DoWork loop drains PublishChangeNotificationQueue
        /// and its ProgressChanged handler raises the value-changed events.
        /// </summary>
        private BackgroundWorker _ValueContainerChangeNotifyWorker;

        /// <summary>
        /// Volatile because the worker, reader and subscription loops each run on their own thread
        /// and test this flag on every pass; Initialize clears it before starting them and Stop
        /// sets it so they leave their loops.
        /// </summary>
        private volatile bool isStopped;

        /// <summary>
        /// Separate stop flag read only by IncludeIfSubscriptionThread; Stop sets it together with
        /// isStopped.
        /// </summary>
        private volatile bool includeIfSubscriptionStopped;

        /// <summary>
        /// Named subscriptions run by SubscriptionThread; most access holds _subscriptionLock, and
        /// GetSubscriptions hands out a copy so loops can iterate without holding the lock.
        /// </summary>
        private DeviceDataSubscriptionCollection _SubscriptionCollection = new DeviceDataSubscriptionCollection();

        /// <summary>
        /// Guards _SubscriptionCollection in GetOrCreateSubscription, AddSubscription,
        /// StartAllSubscription, RemoveSubscription, PauseAllSubscription, GetSubscriptions and
        /// DeviceTabActiveStateUpdate.
        /// </summary>
        private readonly object _subscriptionLock = new object();

        /// <summary>
        /// Maps each feature name found by ExpressionParser in a control's EnableIf expression to
        /// that control; with the PowerCollections constructor argument false, an identical control
        /// is not stored twice under one key.
        /// </summary>
        private MultiDictionary<string, IProLinkControl> _EnableIfdictionary = new MultiDictionary<string, IProLinkControl>(false);

        /// <summary>
        /// Same shape as _EnableIfdictionary but filled from VisibleIf expressions by
        /// RegisterControl; Dispose disposes every control stored here.
        /// </summary>
        private MultiDictionary<string, IProLinkControl> _VisibleIfdictionary = new MultiDictionary<string, IProLinkControl>(false);

        /// <summary>
        /// Maps a feature name to include-if entries; RegisterControlWithIncludeRule merges them so
        /// each key ends up holding one list, which FeatureChanged walks to insert or remove
        /// controls.
        /// </summary>
        private MultiDictionary<string, List<IncludeIfControlDefinition>> _IncludeIfdictionary = new MultiDictionary<string, List<IncludeIfControlDefinition>>(false);

        /// <summary>
        /// Refetched from DeviceConfiguration each time GetOrCreateFeature has to build a feature,
        /// and disposed in Dispose.
        /// </summary>
        private ProLink.Core.Configuration.Section _FeatureSection;

        private readonly string FEATURE_SECTION = "featureSection";

        /// <summary>
        /// Named value containers that successful reads and UpdateOnWrite writes update; ShutDown
        /// closes and clears them, and GetOrCreateValueContainer refills the collection on demand.
        /// </summary>
        private ValueContainerCollection _ValueContainerCollection = new ValueContainerCollection();
        #endregion Private Members

		#region IDevice Members
        /// <summary>
        /// 
        /// </summary>
        private bool _SetFRPWinLaunch;
        /// <summary>
        /// 
        /// </summary>
        private bool _WithoutSMVButtonClick;
        public bool SetFRPWinLaunch
        {
            get
            {
                return _SetFRPWinLaunch;
            }
            set
            {
                _SetFRPWinLaunch = value;
            }
        }

        public bool WithoutSMVButtonClick
        {
            get
            {
                return _WithoutSMVButtonClick;
            }
            set
            {
                _WithoutSMVButtonClick = value;
            }
        }





		/// <summary> </summary>
		///<value> </value>
        public ObservableCollection<IDeviceWidget> Widgets { get; set; }

        /// <summary>
        /// Only adds to Widgets; include-if registration happens separately through
        /// RegisterControlWithIncludeRule.
        /// </summary>
        public void AddWidget(IDeviceWidget deviceWidget)
        {
            Widgets.Add(deviceWidget);
        }

        /// <summary>
        /// Only drops this widget's entries from _IncludeIfdictionary through RemoveControl; the
        /// widget itself is not removed from Widgets.
        /// </summary>
        public void RemoveWidget(IDeviceWidget deviceWidget)
        {
            RemoveControl(deviceWidget);
        }

        /// <summary>
        /// Returns the widgets whose subscription is active
        /// </summary>
        /// <returns></returns>
        public List<IWidget> GetActiveWidget()
        {
            // Reads Context.Widgets, not this device's Widgets collection, and returns a new list,
            // so IncludeIfSubscriptionThread iterates a snapshot; null entries and widgets whose
            // subscription is inactive are skipped.
            var activeWidgets = new List<IWidget>();
            foreach (IWidget widget in Context.Widgets)
            {
                if (widget != null && widget.IsWidgetSubscriptionActive)
                    activeWidgets.Add(widget);
            }
            return activeWidgets;
        }

        public void RemoveAllWidgets()
        {
            Widgets.Clear();
        }

        /// <summary>
        /// These settings objects stay null until Initialize creates them; Settings comes from the
        /// shared per-file cache in GetDeviceSettings and is set to null again by Dispose.
        /// </summary>
        public WindowSizeChangedSettings windowSizeChangedSettings { get; set; }
        public ZeroVerificationSettings ZeroVerificationSettings { get; set; }
        public DeviceSettings Settings { get; set; }
        public SearchSettings SearchSettings { get; set; }
        public DeviceShellIdentity ShellTitleUpdate { get; set; }
        public PressionSettingsBase PrecisionSettings { get; set; }
        public WriteProtectionErrorMessageBase WriteProtectionErrorMessage { get; set; }

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Two devices count as equal when both are ClientNDDADevice instances with the same
            // DeviceID; null or any other type gives false.
            var temp = obj as ClientNDDADevice;

            if (temp != null && (temp.DeviceID == this.DeviceID))
                return true;

           return false;
        }

        /// <summary></summary>
        public virtual void PublishLoadingindicator(int value) { }

        /// <summary>
        /// 
        /// </summary>
        private String _DeviceShortName;
        public String DeviceShortName
        {
            get
            {
                return _DeviceShortName;
            }
            set
            {
                _DeviceShortName = value;
            }
        }


        /// <summary>
        /// GetHashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        /// <summary> 	
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ValueContainerGroup GetOrCreateMonitorGroup(String name)
        {
            // Returns the registered group of that name, or creates an empty one and registers it,
            // so a second call with the same name returns the same instance.
            if (HasMonitorGroup(name))
                return GetMonitorGroup(name);

            var group = new ValueContainerGroup(name);
            AddMonitorGroup(group);
            return group;
        }

        private bool _IsDownloadInProgress;

        public bool IsDownloadInProgress
        {
            get { return _IsDownloadInProgress; }
            set { _IsDownloadInProgress = value; }
        }


        private bool _IsPrintInProgress;

        public bool IsPrintInProgress
        {
            get { return _IsPrintInProgress; }
            set { _IsPrintInProgress = value; }
        }

		/// <summary> </summary>
		///<value> </value>
		public bool IsGen5Device
		{
			// Recomputed from Identity on every access, so it follows any later change to the
			// identity's type code.
			get { return IsCurrentDeviceGen5Device(); }
		}

		/// <summary>
		/// Evaluated on every access and may evaluate feature expressions for the current device,
		/// so callers in tight loops pay that cost each time.
		/// </summary>
		public bool IsFRPDevice
		{
			get
			{
				return IsFRPSupportedDevice();
			}
		}

		public bool IsJFileDevice
		{
			get
			{
				return IsJFileSupportedDevice();
			}
		}

        /// <summary> </summary>
        public String ZVRootFilePath { get {return _ZVRootFilePath; } set { _ZVRootFilePath = value; } }
		/// <summary>
		/// Each access performs two device reads through Context.Device plus feature lookups before
		/// checking the type code, so it is much more costly than the other Is... properties.
		/// </summary>
		public bool IsFRPLegacyDevice
		{
			get
			{ return IsFRPLegacySupportedDevice(); }
		}

		public bool IsThisHARTUniversalModeSupportedDevice
		{
			get
			{
				return IsHARTUniversalModeSupportedDevice();
			}
		}

		/// <summary>
		/// Needs both a type code from the set 36, 37, 38, 39, 41, 42 or 361 and a revision of at
		/// least HART_UNIVERSAL_MODE_SUPPORTED_VER; any other type code returns false whatever its
		/// revision.
		/// </summary>
		private bool IsHARTUniversalModeSupportedDevice()
		{
			if (Identity.DeviceTypeCode == 37 || Identity.DeviceTypeCode == 361 || Identity.DeviceTypeCode == 41 || Identity.DeviceTypeCode == 39 ||Identity.DeviceTypeCode == 42 || Identity.DeviceTypeCode == 38 || Identity.DeviceTypeCode == 36)
			{
				// Example: type code 38 with revision 66 returns true; the same code with revision
				// 65 falls through to the final false.
				if (Identity.SoftwareRevision >= HART_UNIVERSAL_MODE_SUPPORTED_VER)
					return true;
			}
			return false;
		}
        /// <summary>
        /// Is gen5 device
        /// </summary>
        /// <returns></returns>
		private bool IsCurrentDeviceGen5Device()
		{
		    // Only codes 70 to 74 and 78 give true; every other code, including 75 to 77, falls to
		    // the default.
		    switch (Identity.DeviceTypeCode)
		    {
                case 70:
		        case 71:
		        case 72:
		        case 73:
		        case 74:
		        case 78: return true;
		        default: return false;
		    }
		}

		private bool IsJFileSupportedDevice()
		{
			// Code 72 depends on its revision, codes 76 and 79 are accepted outright, and every
			// other code reaches the final false.
			switch (Identity.DeviceTypeCode)
			{
				case 72:
					// These six revisions are rejected before the range test, so revision 280
					// gives false even though it is above 268, while 283 gives true and 267 gives
					// false.
					if (Identity.SoftwareRevision == 280 ||
						Identity.SoftwareRevision == 281 ||
						Identity.SoftwareRevision == 282 ||
						Identity.SoftwareRevision == 290 ||
						Identity.SoftwareRevision == 291 ||
						Identity.SoftwareRevision == 292)
						return false;
			        if (Identity.SoftwareRevision >= 268)
			            return true;
			        // A code-72 revision below 268 breaks out to the final false.
			        break;
			    case 76:
			    case 79:
			        return true;
			}
			return false;
		}

		private bool IsFRPSupportedDevice()
		{
            // Codes 75, 76, 78 and 79 are accepted unconditionally; every other listed code has
            // two thresholds, a higher one that needs the IsModbus feature and a lower one that
            // needs simulation (or, for 70 and 71, simulation or HART), and unlisted codes give
            // false.
            switch (Identity.DeviceTypeCode)
            {
                case 75:
                case 76:
                case 78:
                case 79: return true;
                case 70:
                    // Example for code 70: revision 410 with IsModbus passes; revision 409 with
                    // IsModbus fails unless the device is on simulation or HART, in which case
                    // anything from 41 up passes.
                    if ((Identity.SoftwareRevision >= 410 && IsFeatureEnabled("IsModbus")) || 
                        (Identity.SoftwareRevision >= 41 && IsFeatureSetMatch("IsSimulation Or IsHart")))
                        return true;
                    break;
                case 72:
                    // Example for code 72: revision 272 with IsModbus passes, 271 with IsModbus
                    // fails, and revision 30 passes when IsSimulation is enabled.
                    if ((Identity.SoftwareRevision >= 272 && IsFeatureEnabled("IsModbus")) || 
                        (Identity.SoftwareRevision >= 30 && IsFeatureEnabled("IsSimulation")))
                        return true;
                    break;
                case 73:
                    if ((Identity.SoftwareRevision >= 175 && IsFeatureEnabled("IsModbus")) ||
                        (Identity.SoftwareRevision >= 20 && IsFeatureEnabled("IsSimulation")))
                        return true;
                    break;
                case 74:
                    if ((Identity.SoftwareRevision >= 121 && IsFeatureEnabled("IsModbus")) ||
                        (Identity.SoftwareRevision >= 12 && IsFeatureEnabled("IsSimulation")))
                        return true;
                    break;
                case 71:
                    if ((Identity.SoftwareRevision >= 140 && IsFeatureEnabled("IsModbus")) ||
                        (Identity.SoftwareRevision >= 14 && IsFeatureSetMatch("IsSimulation Or IsHart")))
                        return true;
                    break;
            }
		    return false;
		}

		private bool IsFRPLegacySupportedDevice()
		{
			//Some configuration devices are connected directly to 700 sensors or 700 transmitters over MODBUS
			//Identity.SoftwareRevision contains values of above kind of devices
			var iSoftwareRev = Context.Device.ReadValue<ushort>("Model700SoftwareRevision");
			// ReadValue returns 0 when the read fails or yields null, so a missing
			// Model700SoftwareRevision falls back to TransmitterSoftwareVersionNumber divided by
			// 10 with integer division; for example 457 becomes 45.
			if (iSoftwareRev == 0)
				iSoftwareRev = (ushort)(Context.Device.ReadValue<ushort>("TransmitterSoftwareVersionNumber") / 10);

			// Gate for all type codes below: IsEnhancedCoreConnected must be enabled and either
			// the derived revision is at least 45 or the device is in simulation; otherwise the
			// method returns false without looking at the type code.
			if ((Context.Device.IsFeatureEnabled("IsEnhancedCoreConnected")) && ( iSoftwareRev >= 45 || Context.Device.IsFeatureEnabled("IsSimulation")))
			{
				int iDeviceTypecode = Identity.DeviceTypeCode;
				switch (iDeviceTypecode)
				{
					case 36:
					case 37:
					case 38:
					case 39:
					case 41:
					case 42:
					case 361:
						if (Identity.SoftwareRevision >= 80)					
							return true;					
						break;
					// These six codes break out to the final false even when the gate above
					// passed.
					case 40:
					case 45:
					case 46:
					case 47:
					case 48:
					case 49:						
						break;
					case 43:
						// Example: code 43 passes from revision 90 up, while code 44 only needs
						// 41, code 65 needs 85 and code 50 needs 45.
						if (Identity.SoftwareRevision >= 90)
							return true;
						break;
					case 44:
						if (Identity.SoftwareRevision >= 41)
							return true;
						break;
					case 65:
						if (Identity.SoftwareRevision >= 85)
							return true;
						break;
					case 50:
						if (Identity.SoftwareRevision >= 45)
							return true;
						break;
					default:
						return false;
				}
			}
			return false;
		}
        /// <summary>
        /// HasMonitorGroup
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool HasMonitorGroup(string name)
        {
            // Lookup by group name in _MonitorGroupCollection.
            return _MonitorGroupCollection.Contains(name) ? true : false;
        }
        /// <summary>
        /// GetMonitorGroup
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ValueContainerGroup GetMonitorGroup(string name)
        {
            // Relies on the caller having checked HasMonitorGroup first, as
            // GetOrCreateMonitorGroup does.
            return _MonitorGroupCollection[name];
        }
        /// <summary>
        /// AddMonitorGroup
        /// </summary>
        /// <param name="group"></param>
        public void AddMonitorGroup(ValueContainerGroup group)
        {
            _MonitorGroupCollection.Add(group);
        }
        /// <summary>
        /// RemoveMonitorGroup
        /// </summary>
        /// <param name="name"></param>
        public void RemoveMonitorGroup(string name)
        {
            _MonitorGroupCollection.Remove(name);
        }

        /// <summary>
        /// 
        /// </summary>
		public IResourceProvider ResourceProvider { get; set; }

		/// <summary>
		/// Same backing value as the DeviceConfiguration property; Initialize replaces it with a
		/// freshly loaded instance, and GetOrCreateFeature returns null while it is null.
		/// </summary>
		public DeviceConfiguration _deviceConfiguration;
        /// <summary>
        /// 
        /// </summary>
		public DeviceConfiguration DeviceConfiguration
		{
			get { return _deviceConfiguration; }
			set { _deviceConfiguration = value; }
		}
        /// <summary> </summary>
        ///<value> Description </value>
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                // The property-changed notification lets anything bound to DisplayName refresh
                // after the assignment.
                _DisplayName = value;
                OnPropertyChanged("DisplayName");
            }
        }
        private string _ZVRootFilePath = string.Empty;
        private String _DisplayName = String.Empty;


		/// <summary> </summary>
		///<value> </value>
		public string DeviceName { get { return _DeviceName; } }
        /// <summary>
        /// 
        /// </summary>
        protected string _DeviceName;
        /// <summary>
        /// Must be set before Initialize, which loads the device configuration file from this path.
        /// </summary>
        public string DeviceConfigurationPath { get { return _DeviceConfigurationPath; } set { _DeviceConfigurationPath = value; } }
        protected string _DeviceConfigurationPath;

        private int _OpMode;
        public int OpMode { get { return _OpMode; } set { _OpMode = value; } }

	    private int _KeepAliveInterval = 1000;
		public int KeepAliveInterval
		{
			get { return _KeepAliveInterval; }
			set { _KeepAliveInterval = value; }
		}

        /// <summary>
        /// Builds one "name = interval" line per subscription from a locked copy; for example
        /// subscriptions "A" at 500 and "B" at 1000 give "A = 500\r\nB = 1000\r\n", and no
        /// subscriptions give an empty string.
        /// </summary>
        public string SubscribtionDetailes
        {
            get
            {
                var builder = new StringBuilder();
                foreach (var subscription in GetSubscriptions())
                {
                    builder.Append(string.Format("{0} = {1}\r\n", subscription.Name, subscription.PublishingInterval));
                }
                return builder.ToString();
            }
        }

        private bool _IsStopSync = false;
        public bool IsStopSync { get { return _IsStopSync; } set { _IsStopSync = value; } }

        private int _SMVResult;
        public int SMVResult { get { return _SMVResult; } set { _SMVResult = value; } }

        private int _ProcessEffects;
        public int ProcessEffects { get { return _ProcessEffects; } set { _ProcessEffects = value; } }

        private bool _TypeOfProcessEffects;
        public bool TypeOfProcessEffects { get { return _TypeOfProcessEffects; } set { _TypeOfProcessEffects = value; } }

        private bool _IsActiveAlert = false;
        public bool IsActiveAlert { get { return _IsActiveAlert; } set { _IsActiveAlert = value; } }

        private int _AlertStatus;
        public int AlertStatus { get { return _AlertStatus; } set { _AlertStatus = value; } }

        private int _FlowRangeValue = 0;
        public int FlowRangeValue { get { return _FlowRangeValue; } set { _FlowRangeValue = value; } }

        private int _MultiPhaseValue;
        public int MultiPhaseValue { get { return _MultiPhaseValue; } set { _MultiPhaseValue = value; } }

        private int _MVMode;
        public int MVMode { get { return _MVMode; } set { _MVMode = value; } }

        private bool _IsBackgroundSyncCall;
        public bool IsBackgroundSyncCall { get { return _IsBackgroundSyncCall; } set { _IsBackgroundSyncCall = value; } }

        //MV Diagonstic counter
        private int _Iteration;
        public int Iteration { get { return _Iteration; } set { _Iteration = value; } }

        private int _MaxCount;
        public int MaxCount { get { return _MaxCount; } set { _MaxCount = value; } }

        private bool _IsBatchFlowPercent;
        public bool IsBatchFlowPercent { get { return _IsBatchFlowPercent; } set { _IsBatchFlowPercent = value; } }

        private int _SGMCalibrationIndex = -1;
        public int SGMCalibrationIndex { get { return _SGMCalibrationIndex; } set { _SGMCalibrationIndex = value; } }

        private int _CPHartDeviceID;
        public int CPHartDeviceID { get { return _CPHartDeviceID; } set { _CPHartDeviceID = value; } }

        private UInt32 _SensorSerialNumber;
        /// <summary>
        /// 
        /// </summary>
        public UInt32 SensorSerialNumber { get { return _SensorSerialNumber; } set { _SensorSerialNumber = value; } }

        private bool _IsKDVStarted;
        public bool IsKDVStarted { get { return _IsKDVStarted; } set { _IsKDVStarted = value; } }

        private bool _IsKDVAborted;
        public bool IsKDVAborted { get { return _IsKDVAborted; } set { _IsKDVAborted = value; } }

        private bool _Is5700ConfigurationFile = false;
        public bool Is5700ConfigurationFile { get { return _Is5700ConfigurationFile; } set { _Is5700ConfigurationFile = value; } }
        //At the time of KDV/ZV, We are not paying any attention on response of calibration 
        private bool _IsCalibrationStopped;
        public bool IsCalibrationStopped { get { return _IsCalibrationStopped; } set { _IsCalibrationStopped = value; } }

        /// <summary>Flag add for checking online MV support or not for 1700/2700/2400 Devices</summary>
        private bool _IsOnlineMVSupport;
        /// <summary>
        /// Assigned only by SetMVOnlineSupported during Initialize in this class; it keeps its
        /// previous value when that method leaves early.
        /// </summary>
        public bool IsOnlineMVSupport { get { return _IsOnlineMVSupport; } set { _IsOnlineMVSupport = value; } }

        /// <summary>add for KDV report</summary>
        private string _CalNumber;
        public string CalNumber { get { return _CalNumber; } set { _CalNumber = value; } }

        private int _FlowUnit = -1;
        public int FlowUnit { get { return _FlowUnit; } set { _FlowUnit = value; } }

        private int _CoilDriveFrq = -1;
        public int CoilDriveFrq { get { return _CoilDriveFrq; } set { _CoilDriveFrq = value; } }

        private int _SpecialMode = 1;
        public int SpecialMode { get { return _SpecialMode; } set { _SpecialMode = value; } }

        private bool _IsZeroCalSkipped = false;
        public bool IsZeroCalSkipped { get { return _IsZeroCalSkipped; } set { _IsZeroCalSkipped = value; } }

        private bool _IsStoppedSubscription;
        /// <summary>
        /// Stop sets this to true along with the internal stop flags.
        /// </summary>
        public bool IsStoppedSubscription { get { return _IsStoppedSubscription; } set { _IsStoppedSubscription = value; } }

        private bool _IsWiFiConnected;
        public bool IsWiFiConnected { get { return _IsWiFiConnected; } set { _IsWiFiConnected = value; } }

        private int _AlertCount = 0;
        public int AlertCount
        {
            get { return _AlertCount; }
            set { _AlertCount = value; }
        }
        
        private int _AOCfillingState = -1;
        public int AOCfillingState
        {
            get { return _AOCfillingState; }
            set { _AOCfillingState = value; }
        }
        /// <summary>
        /// Maps an item name to the last value passed to SetDynamicLabel, as a string;
        /// GetDynamicLabel looks up the slot names named by a data item's DynamicLabel here and
        /// treats blank entries as missing.
        /// </summary>
        private Dictionary<string, string> DynamiclabelDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Filled by the threads that set values (ValueContainer) and drained by the notify worker, so a concurrent queue.
        /// </summary>
        public System.Collections.Concurrent.ConcurrentQueue<IValueContainer> PublishChangeNotificationQueue = new System.Collections.Concurrent.ConcurrentQueue<IValueContainer>();

        private bool _IsNextButtonDisable;
        public bool IsNextButtonDisable
        {
            get { return _IsNextButtonDisable; }
            set { _IsNextButtonDisable = value; }
        }

        public MeterVerificationBaseline GetMeterVerificationBaselineCollection { get; set; }
        public FileTransferOperationSettings IsFileTransferOperation { get; set; }
        public PelvatoLongRunningOperationSettings IsPelvatoLongRunningOperation { get; set; }
        public RunMVFieldBaseLine MVFieldBaseLineRun { get; set; }
		public int SaveorLoadFileConfigurationIndex
		{
			get { return _SaveorLoadFileConfigurationIndex; }
			set { _SaveorLoadFileConfigurationIndex = value; }
		}
		private int _SaveorLoadFileConfigurationIndex;

		public PWLCloseSettings PWLWidgetClose { get; set; }
        public RunBatcherCloseSettings RunBatcherWidgetClose { get; set; }
        public RunMVFieldReferencePoint MVFieldReferencePoint { get; set; }

        #region deviceSettings
        /// <summary>
        /// Static and shared by every device instance, keyed by settings file path, so two devices
        /// that resolve to the same preference file share one DeviceSettings object.
        /// </summary>
        private static readonly Dictionary<string, DeviceSettings> DeviceSettingsDictionary = new Dictionary<string, DeviceSettings>();
        public static DeviceSettings GetDeviceSettings(string filePath)
        {
            // A cached entry is returned as is; otherwise a new DeviceSettings is initialized from
            // the file and stored under the path before being returned.
            if (DeviceSettingsDictionary.ContainsKey(filePath))
            {
                return DeviceSettingsDictionary[filePath];
            }

            var Settings = new DeviceSettings();
            Settings.Initialize(filePath);
            DeviceSettingsDictionary[filePath] = Settings;
            return Settings;
        }
        #endregion

		/// <summary>
		/// GetDynamicLabel
		/// </summary>
		/// <param name="NDDAName"></param>
		/// <returns></returns>
		public string GetDynamicLabel(string NDDAName)
		{
			// Type 61 with vendor 31 uses curve labels or a single dynamic slot joined with a
			// space and may read the device; every other device splits DynamicLabel on "/", tries
			// at most two cached slots, joins with " - " and never reads the device.
			if (Context.Device.Identity.DeviceTypeCode == 61 &&
				Context.Device.Identity.VendorCode == 31)
			{
				string returnLabel = string.Empty;
				try
				{
					// When the item has neither a Curve nor a DynamicLabel, both branches below
					// are skipped and the method returns an empty string.
					var nDNDAItem = Context.Device.NDDADeviceConfiguration.GetDataItemTag(NDDAName);
					if (nDNDAItem != null && !string.IsNullOrWhiteSpace(nDNDAItem.Curve))
					{
						// Only Curve1 to Curve4 map to Settings.CurveLabels, so Settings must
						// already be set by Initialize; any other curve name leaves the curve part
						// empty, and the resource prefix is still added.
						if (nDNDAItem.Curve == "Curve1")
						{
							returnLabel = Settings.CurveLabels.Curve1Label;
						}
						else if (nDNDAItem.Curve == "Curve2")
						{
							returnLabel = Settings.CurveLabels.Curve2Label;
						}
						else if (nDNDAItem.Curve == "Curve3")
						{
							returnLabel = Settings.CurveLabels.Curve3Label;
						}
						else if (nDNDAItem.Curve == "Curve4")
						{
							returnLabel = Settings.CurveLabels.Curve4Label;
						}
						// The prefix resource, a space and the curve label are joined; if the
						// curve label is empty the Trim at the return removes the trailing space.
						returnLabel = ResourceProvider.GetString("GasPurityConcentrationfor") + " " + returnLabel;
					}
					else if (nDNDAItem != null && !string.IsNullOrWhiteSpace(nDNDAItem.DynamicLabel))
					{
						var dynaSlot = nDNDAItem.DynamicLabel;
						if (!string.IsNullOrWhiteSpace(dynaSlot))
						{
							// A non-blank cached value is preferred; otherwise
							// UpdatelabelDynamically performs a synchronous device read of the
							// slot item, and only if that also comes back blank does the static
							// Label resource get used.
							if (DynamiclabelDictionary.ContainsKey(dynaSlot) && !string.IsNullOrWhiteSpace(DynamiclabelDictionary[dynaSlot]))
							{
								returnLabel = DynamiclabelDictionary[dynaSlot];
								returnLabel = GetPrefixLabel(NDDAName) + " " + returnLabel;
							}
							else
							{
								var updatedLAbel = UpdatelabelDynamically(nDNDAItem.DynamicLabel);
								if (!string.IsNullOrWhiteSpace(updatedLAbel))
								{
									returnLabel = GetPrefixLabel(NDDAName) + " " + updatedLAbel;
								}
								else
								{
									returnLabel = ResourceProvider.GetString(nDNDAItem.Label);
								}
							}
						}
					}

				}
				catch (Exception exp)
				{
					// Any exception is logged and the label built so far, often empty, is returned
					// trimmed.
					log.Error("Exception captured in ClientNDDADevice: GetDynamicLabel(string NDDAName)::" + exp.Message);
				}
				return returnLabel.Trim();
			}
			else
			{
				string returnLabel = string.Empty;
				try
				{
					var nDNDAItem = Context.Device.NDDADeviceConfiguration.GetDataItemTag(NDDAName);
					if (nDNDAItem != null && !string.IsNullOrWhiteSpace(nDNDAItem.DynamicLabel))
					{
						// Empty pieces are dropped, so "SlotA//SlotB" gives two slots, while a
						// DynamicLabel made only of slashes gives an empty array and the index
						// below throws into the catch, which returns an empty label.
						string[] dynaslots = nDNDAItem.DynamicLabel.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
						if (!string.IsNullOrWhiteSpace(dynaslots[0]))
						{
							// Example: for ConfigTotalizer1 with slot "SlotA" uncached and "SlotB"
							// cached as "Mass", the second test matches and the result is the
							// Totalizer1 resource string, " - " and "Mass".
							if (DynamiclabelDictionary.ContainsKey(dynaslots[0]) && !string.IsNullOrWhiteSpace(DynamiclabelDictionary[dynaslots[0]]))
							{
								returnLabel = DynamiclabelDictionary[dynaslots[0]];
								returnLabel = GetPrefixLabel(NDDAName) + " - " + returnLabel;
							}
							else if (dynaslots.Length > 1 && DynamiclabelDictionary.ContainsKey(dynaslots[1]) && !string.IsNullOrWhiteSpace(DynamiclabelDictionary[dynaslots[1]]))
							{
								returnLabel = DynamiclabelDictionary[dynaslots[1]];
								returnLabel = GetPrefixLabel(NDDAName) + " - " + returnLabel;
							}
							else
							{
								// Neither cached slot had a value, so the item's static Label
								// resource is used without a prefix.
								returnLabel = ResourceProvider.GetString(nDNDAItem.Label);
							}
							returnLabel = returnLabel.Trim();
						}
					}
				}
				catch (Exception exp)
				{
					log.Error("Exception captured in ClientNDDADevice: GetDynamicLabel(string NDDAName)::" + exp.Message);
				}
				return returnLabel;
			}
		}
		/// <summary>
		/// Maps a fixed set of data-item names to resource strings used as label prefixes; any
		/// other name gives an empty prefix, so GetDynamicLabel's " - Mass" trims to "- Mass" and
		/// the type-61 form trims to just the label.
		/// </summary>
		private string GetPrefixLabel(string dataItemName)
		{
			string returnLabel = string.Empty;
			switch (dataItemName)
			{
				// ConfigTotalizerN and ConfigInventryN map to the TotalizerN and InventoryN
				// resource keys, while the Reset and StartStop items use their own names as keys.
				case "ConfigTotalizer1":
					returnLabel = ResourceProvider.GetString("Totalizer1");
					break;
				case "ResetConfigTotalizer1":
					returnLabel = ResourceProvider.GetString("ResetConfigTotalizer1");
					break;
				case "ConfigTotalizer2":
					returnLabel = ResourceProvider.GetString("Totalizer2");
					break;
				case "ResetConfigTotalizer2":
					returnLabel = ResourceProvider.GetString("ResetConfigTotalizer2");
					break;
				case "ConfigTotalizer3":
					returnLabel = ResourceProvider.GetString("Totalizer3");
					break;
				case "ResetConfigTotalizer3":
					returnLabel = ResourceProvider.GetString("ResetConfigTotalizer3");
					break;
				case "ConfigTotalizer4":
					returnLabel = ResourceProvider.GetString("Totalizer4");
					break;
				case "ResetConfigTotalizer4":
					returnLabel = ResourceProvider.GetString("ResetConfigTotalizer4");
					break;
				case "ConfigTotalizer5":
					returnLabel = ResourceProvider.GetString("Totalizer5");
					break;
				case "ResetConfigTotalizer5":
					returnLabel = ResourceProvider.GetString("ResetConfigTotalizer5");
					break;
				case "ConfigTotalizer6":
					returnLabel = ResourceProvider.GetString("Totalizer6");
					break;
				case "ResetConfigTotalizer6":
					returnLabel = ResourceProvider.GetString("ResetConfigTotalizer6");
					break;
				case "ConfigTotalizer7":
					returnLabel = ResourceProvider.GetString("Totalizer7");
					break;
				case "ResetConfigTotalizer7":
					returnLabel = ResourceProvider.GetString("ResetConfigTotalizer7");
					break;
				case "ConfigInventry1":
					returnLabel = ResourceProvider.GetString("Inventory1");
					break;
				case "ConfigInventry2":
					returnLabel = ResourceProvider.GetString("Inventory2");
					break;
				case "ConfigInventry3":
					returnLabel = ResourceProvider.GetString("Inventory3");
					break;
				case "ConfigInventry4":
					returnLabel = ResourceProvider.GetString("Inventory4");
					break;
				case "ConfigInventry5":
					returnLabel = ResourceProvider.GetString("Inventory5");
					break;
				case "ConfigInventry6":
					returnLabel = ResourceProvider.GetString("Inventory6");
					break;
				case "ConfigInventry7":
					returnLabel = ResourceProvider.GetString("Inventory7");
					break;
				// All five specific-gravity item names share one prefix resource, and the
				// molecular-weight group below does the same.
				case "DEN_GasSG_Dummy":
				case "DEN_GasSG":
				case "SpecificGravityforCalibrationRange2":
				case "SpecificGravityforCalibrationRange3":
				case "SpecificGravityforCalibrationRange4":
					returnLabel = ResourceProvider.GetString("SpecificGravityFor_label");
					break;
				case "DEN_GasMolecularWeight_Dummy":
				case "DEN_GasMolecularWeight":
				case "MolecularWeightforCalibrationRange2":
				case "MolecularWeightforCalibrationRange3":
				case "MolecularWeightforCalibrationRange4":
					returnLabel = ResourceProvider.GetString("MolecularWeightFor_label");
					break;
				case "ConfigStartStopTotalizer1":
					returnLabel = ResourceProvider.GetString("ConfigStartStopTotalizer1");
					break;
				case "ConfigStartStopTotalizer2":
					returnLabel = ResourceProvider.GetString("ConfigStartStopTotalizer2");
					break;
				case "ConfigStartStopTotalizer3":
					returnLabel = ResourceProvider.GetString("ConfigStartStopTotalizer3");
					break;
				case "ConfigStartStopTotalizer4":
					returnLabel = ResourceProvider.GetString("ConfigStartStopTotalizer4");
					break;
				case "ConfigStartStopTotalizer5":
					returnLabel = ResourceProvider.GetString("ConfigStartStopTotalizer5");
					break;
				case "ConfigStartStopTotalizer6":
					returnLabel = ResourceProvider.GetString("ConfigStartStopTotalizer6");
					break;
				case "ConfigStartStopTotalizer7":
					returnLabel = ResourceProvider.GetString("ConfigStartStopTotalizer7");
					break;
				case "ConfigStartStopInventory1":
					returnLabel = ResourceProvider.GetString("ConfigStartStopInventory1");
					break;
				case "ConfigStartStopInventory2":
					returnLabel = ResourceProvider.GetString("ConfigStartStopInventory2");
					break;
				case "ConfigStartStopInventory3":
					returnLabel = ResourceProvider.GetString("ConfigStartStopInventory3");
					break;
				case "ConfigStartStopInventory4":
					returnLabel = ResourceProvider.GetString("ConfigStartStopInventory4");
					break;
				case "ConfigStartStopInventory5":
					returnLabel = ResourceProvider.GetString("ConfigStartStopInventory5");
					break;
				case "ConfigStartStopInventory6":
					returnLabel = ResourceProvider.GetString("ConfigStartStopInventory6");
					break;
				case "ConfigStartStopInventory7":
					returnLabel = ResourceProvider.GetString("ConfigStartStopInventory7");
					break;
			}
			return returnLabel;
		}
        /// <summary>
        /// UpdatelabelDynamically
        /// </summary>
        /// <param name="NDDAdynamic"></param>
        /// <returns></returns>
        public string UpdatelabelDynamically(string NDDAdynamic)
        {
            // Goes through Read(string, out object), so the read also updates that item's value
            // container; a failed read or null value gives an empty string, and nothing is stored
            // in DynamiclabelDictionary here.
            string labelvalue = string.Empty;
            object readvalue;
            Read(NDDAdynamic, out readvalue);

	        if (readvalue != null)
	        {
				labelvalue = readvalue.ToString();
	        }

            return labelvalue;
        }
        /// <summary>
        /// SetDynamicLabel
        /// </summary>
        /// <param name="valueResult"></param>
        public void SetDynamicLabel(ItemValueResult valueResult)
        {
            // A repeated name overwrites the earlier text, and Convert.ToString turns a null value
            // into an empty string, which GetDynamicLabel then treats as missing.
            if (DynamiclabelDictionary != null)
            {
                DynamiclabelDictionary[valueResult.Name] = Convert.ToString(valueResult.Value);
            }
        }
		/// <summary>
		/// 
		/// </summary>
        public virtual void Initialize()
        {
			InitializeDeviceConfiguration();

            //load device configuration
            try
            {
                // If Load throws, the error is logged and _deviceConfiguration is left as a new,
                // unloaded instance rather than null, so feature and section lookups later run
                // against it.
                _deviceConfiguration = new DeviceConfiguration();
                log.Info("Loading Device Configuration " + _DeviceConfigurationPath);
                _deviceConfiguration.Load(_DeviceConfigurationPath);

            }
            catch (Exception exception)
            {
                log.Error("Failed to load device application configuration file" + _DeviceConfigurationPath, exception);
            }

            // Exactly one of these identifiers is read, chosen by protocol feature and type code,
            // and it later names the per-device preference file.
            var hartID = 0;
            var fieldbusID = string.Empty;
            var profibusID = string.Empty;
            try
            {
                if (IsFeatureEnabled("IsHart"))
                {
                    // A missing HartDeviceID key leaves hartID at 0, which, with empty fieldbus
                    // and profibus IDs, sends Initialize to the temporary-file path further down.
                    hartID = DataSource.Identity.ContainsKey("HartDeviceID") ? Convert.ToInt32(DataSource.Identity["HartDeviceID"]) : 0;
                }
                else if (Identity.DeviceTypeCode == 73 || Identity.DeviceTypeCode == 43)
                {
                    fieldbusID = ReadValue<string>("FieldbusDeviceID_Str32", new OperationContext(IOPriority.Critical));
                }
                else if (Identity.DeviceTypeCode == 74)
                {
                    profibusID = ReadValue<string>("ProfibusDeviceID_Str32", new OperationContext(IOPriority.Critical));
                }
                else
                {
                    hartID = ReadValue<int>("700HartDevID_700", new OperationContext(IOPriority.Critical));
                }

            }
            catch (Exception exp)
            {
                // A failed read is logged and leaves the identifiers at their defaults, which
                // again leads to a temporary settings file.
                log.Error("Exception Captured", exp);
            }
            // Stored even when it is 0.
            CPHartDeviceID = hartID;
            var DeviceId = "";

			// Any positive HART ID or non-empty fieldbus or profibus ID selects a persistent file
			// under Preference; otherwise DeviceId stays empty for the fallback below.
			if (hartID > 0 || fieldbusID != string.Empty || profibusID != string.Empty)
			{
				if (Identity.DeviceTypeCode == 73 || Identity.DeviceTypeCode == 43)
				{
					// The ID string and vendor code are joined with no separator, as in the HART
					// case below.
					DeviceId = fieldbusID + Identity.VendorCode.ToString();
				}
				else if (Identity.DeviceTypeCode == 74)
				{
					DeviceId = profibusID + Identity.VendorCode.ToString();
				}
				else if (Identity.DeviceTypeCode == 61 &&
				         (Identity.VendorCode == 31))
				{
					// For type 61 with vendor 31 the file name also encodes the output board, an
					// optional board-dependent type value and the interface type; board 21 reads
					// GasMeasurementType, board 22 reads ForkType, and any other board skips that
					// read.
					string gasmeasurementType = string.Empty;
					int forkType = -1;
					int outputjumperboard = ReadValue<int>("OutputOptionBoard", new OperationContext(IOPriority.Critical));
					if (outputjumperboard == 21)
						gasmeasurementType = "GasMeasurementType";
					if (outputjumperboard == 22)
						gasmeasurementType = "ForkType";
					if (!string.IsNullOrWhiteSpace(gasmeasurementType))
						forkType = ReadValue<int>(gasmeasurementType, new OperationContext(IOPriority.Critical));
					int userapplication = ReadValue<int>("InterfaceType", new OperationContext(IOPriority.Critical));
					// Because hartID is an int followed by a string, each + is string
					// concatenation: hartID 100, board 21, forkType 2 and interface 3 give
					// "1002123", and with forkType -1 the result is "100213".
					if (forkType != -1)
						DeviceId = hartID + outputjumperboard.ToString() + forkType + userapplication;
					else
						DeviceId = hartID + outputjumperboard.ToString() + userapplication;
				}
				else
				{
					// Example: hartID 1234 with vendor code 5 gives "12345".
					DeviceId = hartID + Identity.VendorCode.ToString();
				}
				try
				{
					// The Preference folder is created on demand; if that fails the error is
					// logged and the path is still built, so the failure shows up later when the
					// settings file is used.
					string prefrenceFolder = ProLinkPath.GetAbsoultePath("Preference");
					if (!Directory.Exists(prefrenceFolder))
						Directory.CreateDirectory(prefrenceFolder);
				}
				catch (Exception exp)
				{
					log.Error("Exception Captured", exp);
				}
				// DeviceId now holds the absolute path of the ini file, not an identifier.
				DeviceId = ProLinkPath.GetAbsoultePath("Preference/" + DeviceId + ".ini");
			}

            // With no usable identifier a new GUID-named file under Temp is used, so such a device
            // gets fresh settings on every Initialize; its path is recorded in
            // ProLinkSettings.lstTempFile.
            if (string.IsNullOrWhiteSpace(DeviceId))
            {
                try
                {
                    string tempFolder = ProLinkPath.GetAbsoultePath("Temp");
                    if (!Directory.Exists(tempFolder))
                        Directory.CreateDirectory(tempFolder);
                }
                catch (Exception exp)
                {
                    log.Error("Exception Captured", exp);
                }
                DeviceId = ProLinkPath.GetAbsoultePath("Temp/" + Guid.NewGuid() + ".ini");
                ProLinkSettings.lstTempFile.Add(DeviceId);
            }

            // Goes through the static cache, so devices that produced the same path share one
            // DeviceSettings object.
            Settings = GetDeviceSettings(DeviceId);
            // Every settings helper is recreated on each Initialize call, replacing any objects
            // callers held from before.
            windowSizeChangedSettings = new WindowSizeChangedSettings();
            this.ZeroVerificationSettings = new ZeroVerificationSettings();
            IsFileTransferOperation = new FileTransferOperationSettings();
            IsPelvatoLongRunningOperation = new PelvatoLongRunningOperationSettings();
            MVFieldBaseLineRun = new RunMVFieldBaseLine();
            MVFieldReferencePoint = new RunMVFieldReferencePoint();
			this.SearchSettings = new SearchSettings();
			ShellTitleUpdate = new DeviceShellIdentity();
			PrecisionSettings = new PressionSettingsBase();
			WriteProtectionErrorMessage = new WriteProtectionErrorMessageBase();
			GetMeterVerificationBaselineCollection = new MeterVerificationBaseline();
            PWLWidgetClose = new PWLCloseSettings();
            RunBatcherWidgetClose = new RunBatcherCloseSettings();

            // Cleared before the loops start; if a previous Stop had left it set, the new worker
            // and threads would exit at once.
            isStopped = false;

            SetMVOnlineSupported();

            // DoWork runs on a thread-pool thread, while ProgressChanged runs on the
            // synchronization context captured by RunWorkerAsync, so when Initialize runs on the
            // UI thread, value-changed events are raised there.
            _ValueContainerChangeNotifyWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _ValueContainerChangeNotifyWorker.WorkerReportsProgress = true;
            _ValueContainerChangeNotifyWorker.ProgressChanged += _ValueContainerChangeNotifyWorker_ProgressChanged;
            _ValueContainerChangeNotifyWorker.DoWork += _ValueContainerChangeNotifyWorker_DoWork;

            //💡starting the backgroundworker for valuecontainer change event
            _ValueContainerChangeNotifyWorker.RunWorkerAsync();


			// These threads are foreground threads because IsBackground is not set, so they keep
			// the process alive until Stop sets isStopped; Initialize spins in 5 ms steps until
			// the reader thread flags that it has started.
			Thread thread = new Thread(ReaderThread) { Name = "ReadWriteThread:" + Guid.NewGuid().ToString() };
			thread.Start();
            while (!_ReaderStarted)
            {
                Thread.Sleep(5);
            }

            //💡starting the subscription thread and waiting untill started
            Thread subscriberThread = new Thread(SubscriptionThread) { Name = "Subscription Thread:" + Guid.NewGuid().ToString() };
            // Same handshake as the reader thread: Initialize does not go on until
            // SubscriptionThread has set _SubscriptionStarted.
            subscriberThread.Start();
            while (!_SubscriptionStarted)
            {
                Thread.Sleep(5);
            }

			// Needs the configuration loaded above; with a failed load it finds no formatter
			// section and registers nothing.
			InitializeFormatters();

			 // Reads through Context.Device, so Context must be assigned before Initialize.
			 WriteProtectionErrorMessage.DeviceTypeCode = Context.Device.Identity.DeviceTypeCode;
	
			//💡Thread was added to handle the feature whether to include a control or not based on the include if expression
			Thread IncludeifSubscriberThread = new Thread(IncludeIfSubscriptionThread) { Name = "IncludeIf Subscription Thread:" + Guid.NewGuid().ToString() };
			// Not waited on; the thread sleeps five seconds before its first evaluation.
			IncludeifSubscriberThread.Start(); 
		}

        /// <summary>
        /// Set space for mv online support
        /// </summary>
        private void SetMVOnlineSupported()
        {
            // Works out from a type-code table whether online MV is supported; an exception is
            // logged and leaves IsOnlineMVSupport unchanged.
            try
            {
                bool MVOnlineSupport = false;
                var devicetypecode = Identity.DeviceTypeCode;
                var deviceSoftRev = Identity.SoftwareRevision;
                // Revisions above 99 are divided by 10 with integer division, so 530 is compared
                // as 53 and 529 as 52 in the thresholds below.
                if (deviceSoftRev > 99)
                    deviceSoftRev /= 10;
                // Codes 22, 70, 71, 72 and 73 are accepted outright, the other listed codes need a
                // minimum revision, and unlisted codes stay false; codes 50 and 44 use strict
                // greater-than while the rest use at-least.
                switch (devicetypecode)
                {
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 41:
                    case 42:
                    case 361:
                        if (deviceSoftRev >= 53) MVOnlineSupport = true; break;
                    case 43:
                        if (deviceSoftRev >= 57) MVOnlineSupport = true; break;
                    case 52:
                        if (deviceSoftRev >= 38) MVOnlineSupport = true; break;
                    case 50:
                        if (deviceSoftRev > 35) MVOnlineSupport = true; break;
                    case 44:
                        if (deviceSoftRev > 30) MVOnlineSupport = true; break;
                    case 65:
                        if (deviceSoftRev >= 78) MVOnlineSupport = true; break;
                    case 22:
                        MVOnlineSupport = true; break;
                    case 55:
                        if (deviceSoftRev >= 14) MVOnlineSupport = true; break;
                    case 54:
                        if (deviceSoftRev >= 23) MVOnlineSupport = true; break;
                    case 70:
                        MVOnlineSupport = true; break;
                    case 72:
                        MVOnlineSupport = true; break;
                    case 71:
                    case 73:
                        MVOnlineSupport = true; break;
                }
                // When the Is8XX feature expression matches, the table result is final and the
                // attached-core check is skipped.
                if (IsFeatureSetMatch("Is8XX"))
                {
                    this.IsOnlineMVSupport = MVOnlineSupport;
                    return;
                }

                //700 CORE/SENSOR Modbus Online MV Support, SENSOR with ref 35 rev can't support online MV
                int intCPRef; int intCPRev;
                // Otherwise the attached core type and revision are read; a non-zero status code
                // returns without touching IsOnlineMVSupport.
                StatusCode Status = GetCPDiagnostics(out intCPRef, out intCPRev);
                if (Status.Code != 0)
                    return;
                // Both the table and the attached core must agree: core type 50 with revision 36
                // sets true when the table did, while revision 35 or any other core type leaves
                // the property unchanged.
                if (intCPRef == 50 && intCPRev > 35 && MVOnlineSupport)
                      this.IsOnlineMVSupport = true;

            }
            catch (Exception ex)
            {
                log.Error("SetMVOnlineSupported in clientNDDADevice occured exception", ex);
            }
        }
        /// <summary>
        /// Additional code needed to read the CP diagnostics
        /// </summary>
        /// <param name="cpType"></param>
        /// <param name="cpRevision"></param>
        /// <returns></returns>
        private StatusCode GetCPDiagnostics(out int cpType, out int cpRevision)
        {
            // Both outputs start at 0 and the type-code item is always requested; int.TryParse
            // sets an output back to 0 when the returned value does not parse.
            var items = new ItemCollection();
            Item item = null;
            cpType = 0; cpRevision = 0;
            item = new Item();
            item.Name = "DeviceTypeCodeForAttachedCore";
            items.Add(item);

            int devTypeCode = Identity.DeviceTypeCode;

            // For these type codes the revision is taken from Identity.SoftwareRevision; every
            // other code adds Model700SoftwareRevision to the same read.
            if (devTypeCode == 50 ||
                devTypeCode == 51 ||
                devTypeCode == 52 ||
                devTypeCode == 22 ||
                devTypeCode == 57 ||
                devTypeCode == 53 ||
                devTypeCode == 54 ||
                devTypeCode == 55 ||
                devTypeCode == 58 ||
                devTypeCode == 80 ||
                devTypeCode == 40)
            {
                cpRevision = Identity.SoftwareRevision;
            }
            else
            {
                item = new Item();
                item.Name = "Model700SoftwareRevision";
                items.Add(item);
            }

            // Uses the four-argument Read, so both items also update their value containers as a
            // side effect.
            var status = Read(new OperationContext(), items, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo);

            // The outputs are filled only when the overall status code is 0; values missing from
            // the results leave the defaults.
            if (status.Code == 0)
            {
                if (values.Contains("DeviceTypeCodeForAttachedCore"))
                    int.TryParse(Convert.ToString(values["DeviceTypeCodeForAttachedCore"].Value), out cpType);
                if (values.Contains("Model700SoftwareRevision"))
                    int.TryParse(Convert.ToString(values["Model700SoftwareRevision"].Value), out cpRevision);
            }

            return status;
        }

        /// <summary>
        /// 
        /// </summary>
        private int CpRevision = 0;
        private int _TransmitterRevision;
        public int TransmitterRevision { get { return _TransmitterRevision; } set { _TransmitterRevision = value; } }

        /// <summary> GetCPRevision </summary>
        ///<remarks> Return CP Revision </remarks>
        public int GetCPRevision()
        {
            // The first non-zero result is kept: Identity.SoftwareRevision when Is8XX is enabled,
            // otherwise a device read of Model700SoftwareRevision.
            if (CpRevision == 0)
            {
                if (IsFeatureEnabled("Is8XX"))
                {
                    CpRevision = Identity.SoftwareRevision;
                }
                else
                {
                    CpRevision = ReadValue<int>("Model700SoftwareRevision");
                }
            }
            return CpRevision;
        }

        private void _ValueContainerChangeNotifyWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each pass either hands one queued container to ProgressChanged and sleeps 1 ms, or,
            // when the queue is empty, polls communication status every 4000 ms and sleeps 3 ms; a
            // steady stream of notifications therefore delays the status poll.
            var commStatusTimer = new HiPerfTimer();
            int interval = 4000;
            commStatusTimer.Start(interval);
			while (!isStopped)
			{
				if (PublishChangeNotificationQueue.Count > 0)
				{
					// Only this loop dequeues, so the Count check and TryDequeue agree; a null
					// state is ignored by the ProgressChanged handler.
					PublishChangeNotificationQueue.TryDequeue(out IValueContainer valueContainer);
					_ValueContainerChangeNotifyWorker.ReportProgress(0, valueContainer);
					Thread.Sleep(1);
				}
				else
				{
					try
					{
                        //read and update communication status
						if (commStatusTimer.IsExpired)
						{
							// The status integer is written into the "DeviceCommunicationStatus"
							// container, created on first use, so anything bound to that name
							// picks it up like any other item.
							int status = DataSource.GetCommunicationStatus();
							var commStatusContainer = GetOrCreateValueContainer("DeviceCommunicationStatus");
							if (commStatusContainer != null)
								commStatusContainer.UpdateValue(status);
                            // The timer restarts only after a poll, so an exception in
                            // GetCommunicationStatus leaves it expired and the poll is retried on
                            // the next idle pass.
                            commStatusTimer.Start(interval);
                        }
                    }
                    catch (Exception exp)
                    {
                        log.Error("Exception Captured", exp);
                    }
                    Thread.Sleep(3);
				}
			}
		}
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		void _ValueContainerChangeNotifyWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Ignores any state that is not an IValueContainer, including null.
			if (e != null && e.UserState != null && e.UserState is IValueContainer)
				(e.UserState as IValueContainer).FireValueChanged();
		}
        /// <summary>
        /// 
        /// </summary>
		protected void InitializeFormatters()
		{
			// Each FormatterDefinition in formatterSection is loaded by type name, built with its
			// parameterless constructor, given Context and its definition, initialized and stored
			// under the element name; a later element with the same name replaces the earlier one,
			// and a failing element is logged and skipped.
			var section = _deviceConfiguration.GetSection("formatterSection");
			if (section != null)
			{
				foreach (ElementDefinition element in section.Children.OfType<ElementDefinition>())
				{
					try
					{
						if (element is FormatterDefinition)
						{
							var definition = element as FormatterDefinition;
							Type type = TypeLoader.LoadType(definition.Type);
							if (type != null)
							{
								var formatter = Activator.CreateInstance(type) as IValueFormatter;
								if (formatter != null)
								{
									//inject formatter context & definition
									formatter.Context = Context;
									formatter.Definition = definition;
									formatter.Initialize();

									_Formatters[element.Name] = formatter;
								}
							}
						}
					}
					catch (Exception exp)
					{
						log.Error("Error in initializing formatter ", exp);
					}
				}
			}
		}
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
		public int GetLogInterval()
		{
			//calculate logging interval based on connection type
			int logInterval = 1000; // 1 sec

			// Serial RTU and ASCII connections map baud rate to interval: 1200 gives 5000 ms, 2400
			// and 4800 give 4000, 9600 gives 3000, 19200 and 38400 give 2000, and any other rate
			// such as 57600 keeps 1000; simulation gives 1000, HART 10000, and anything else 1000.
			string connectionType = Identity.ConnectionType;
			if (connectionType.Contains("galravio.modbus.serial.rtu") || connectionType.Contains("galravio.modbus.serial.ascii"))
			{
				switch (Convert.ToInt32(Identity["BAUDRATE"]))
				{
					case 1200:
						logInterval = 5000;
						break;
					case 2400:
						logInterval = 4000;
						break;
					case 4800:
						logInterval = 4000;
						break;
					case 9600:
						logInterval = 3000;
						break;
					case 19200:
						logInterval = 2000;
						break;
					case 38400:
						logInterval = 2000;
						break;
				}
			}
			else if ( connectionType.Contains("galravio.simulation"))
			{
				logInterval = 1000;
			}
			else if (IsFeatureEnabled("IsHart"))
			{
				logInterval = 10000;
			}
			return logInterval;

		}
        /// <summary>
        /// 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public StatusCode ReadUnitValueForDataItem(OperationContext context, Item item, out ItemValueResult value, out DiagnosticInfo diagnosticInfo)
        {
           Guard.ArgumentNotNull(item, "item");

            // The data item's Unit property names a second item that holds its unit; that item is
            // read through ReadUnitItem.
            var nddaDataItemDefinition = NDDADeviceConfiguration.GetDataItemTag(item.Name);
            if (nddaDataItemDefinition != null && nddaDataItemDefinition.ContainsElement("Unit"))
            {
                var prop = nddaDataItemDefinition.GetElement("Unit") as PropertyDefinition;
                return ReadUnitItem(context, new Item(prop.Value), out value, out diagnosticInfo);
            }

            // Items without a Unit property return Bad with a null value and an empty
            // DiagnosticInfo.
            value = null;
            diagnosticInfo = new DiagnosticInfo();
            return StatusCode.Bad;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="item"></param>
        /// <param name="enumDataValue"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public StatusCode ReadUnitEnumItemForDataItem(OperationContext context, Item item, out EnumItem enumDataValue, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(item, "item");
            enumDataValue = null;
            diagnosticInfo = null;
            ItemValueResult value = null;

            var nddaDataItemDefinition = NDDADeviceConfiguration.GetDataItemTag(item.Name);
            // The unit is read first; its status is returned whether or not an enum element
            // matches.
            var status = ReadUnitValueForDataItem(context, item, out value, out diagnosticInfo);
            if (nddaDataItemDefinition != null && nddaDataItemDefinition.ContainsElement("Unit"))
            {
                var unitValue = nddaDataItemDefinition.GetElement("Unit") as PropertyDefinition;

                var nDNDAItem = NDDADeviceConfiguration.GetDataItemTag(unitValue.Value);
                // The unit item's Enum property names an enumeration definition whose child
                // elements are scanned for one whose Value text equals the read value text; for
                // example a read value of 12 matches an element with Value "12".
                if (nDNDAItem != null && nDNDAItem.ContainsElement("Enum"))
                {
                    var prop = nDNDAItem.GetElement("Enum") as PropertyDefinition;
                    var item1 = NDDADeviceConfiguration.GetDataItemTag(prop.Value) as EnumDataItemDefinition;
                    if (item1 != null)
                    {
                        ElementDefinition enumValue = null;
						foreach (ElementDefinition element in item1.Children.OfType<ElementDefinition>())
                        {
                            if (element.Value.ToString() == value.Value.ToString())
                            {
                                enumValue = element;
                                break;
                            }
                        }

                        // With no match enumDataValue stays null while the read status may still
                        // be good.
                        if (enumValue != null)
                            enumDataValue = new EnumItem(enumValue.Name, enumValue.Value, enumValue.Label);
                    }
                }
            }

            return status;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public StatusCode ReadUnitItem(OperationContext context, Item item, out ItemValueResult value, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(item, "item");
            var status = StatusCode.Bad;
            value = new ItemValueResult(item.Name);

            diagnosticInfo = new DiagnosticInfo();

            var definition = NDDADeviceConfiguration.GetDataItemTag(item.Name);
            // Items with no definition, or whose Source is "Screen", are not read and return Bad
            // with an empty result named after the item.
            if (definition != null && definition.Source != "Screen")
            {
                return Read(context, item, out value, out diagnosticInfo);
            }

            return status;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToWrite"></param>
        /// <param name="resultCollection"></param>
        /// <param name="diagnosticInfoCollection"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            resultCollection = new ItemResultCollection();

            // Result arrays are sized to the request and filled by position by the data source;
            // slots it leaves null are passed on as null.
            var itemResults = new ItemResult[itemsToWrite.Count];
            var diagnosticInfo = new DiagnosticInfo[itemsToWrite.Count];

            // Forwards the device address; this overload has no null check on _DataSource.
            var status = _DataSource.Write(context, itemsToWrite, itemResults, diagnosticInfo, address);

            //update value container
            foreach (var result in itemResults)
            {
                if (result != null)
                {
                    // Only items that wrote successfully and whose definition sets UpdateOnWrite
                    // push the written value into their value container, and the change event
                    // fires at once on the calling thread instead of through the notification
                    // queue.
                    if (StatusCode.IsGood(result.StatusCode))
                    {
                        var definition = GetDataItemDefinition(result.Name);
                        if (definition != null && definition.UpdateOnWrite)
                        {
                            var container = GetOrCreateValueContainer(result.Name);
                            if (container != null && itemsToWrite.Contains(result.Name) && itemsToWrite[result.Name].Value != null)
                            {
                                container.UpdateValue(itemsToWrite[result.Name].Value);
                                container.FireValueChanged();
                            }
                        }
                    }
                }

                resultCollection.Add(result);
            }

            foreach (var info in diagnosticInfo)
            {
                diagnosticInfoCollection.Add(info);
            }

            return status;
        }

		public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
		{

			// The outputs are created before the null check, so an early Bad return still hands
			// back empty collections.
			diagnosticInfo = new DiagnosticInfoCollection();
			results = new ItemResultCollection();

			var itemResults = new ItemResult[itemsToWrite.Count];
			var diagnosticInfo1 = new DiagnosticInfo[itemsToWrite.Count];


			// Connection may be close during a write operation ( ex close Device) before this operation started
			if (_DataSource == null)
				return StatusCode.Bad;

			var status = _DataSource.Write(context, itemsToWrite, itemResults, diagnosticInfo1);

			//update value container
			foreach (var result in itemResults)
			{
				if (result != null)
				{
					if (StatusCode.IsGood(result.StatusCode))
					{
						var definition = GetDataItemDefinition(result.Name);
						if (definition != null && definition.UpdateOnWrite)
						{
							var container = GetOrCreateValueContainer(result.Name);
							// The written value is copied only when it was part of the request and
							// not null, so writing null leaves the container as it was.
							if (container != null && itemsToWrite.Contains(result.Name) && itemsToWrite[result.Name].Value != null)
							{
								container.UpdateValue(itemsToWrite[result.Name].Value);
								container.FireValueChanged();
							}
						}
					}
				}

				results.Add(result);
			}

			foreach (var info in diagnosticInfo1)
			{
				diagnosticInfo.Add(info);
			}


			return status;
		}

        public StatusCode Write(string nddaName, object value)
        {
            // Wraps one name and value in a collection; when a per-item result exists its status
            // replaces the overall status, so an overall Good with a Bad item returns Bad.
            Guard.StringNotNullOrEmpty(nddaName, "nddaName");

            var itemsToWrite = new ItemValueCollection();
            ItemResultCollection itemResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            itemsToWrite.Add(new ItemValue { Name = nddaName, Value = value });
            var status = Write(new OperationContext(), itemsToWrite, out itemResultCollection, out diagnosticInfoCollection);
            // With no data source the result collection is empty and the overall Bad from the
            // four-argument Write is returned.
            if (itemResultCollection.Count > 0)
                status = itemResultCollection[0].StatusCode;
            return status;
        }

        /// <summary>
        /// This overload writes the value to the device at the given address.
        /// </summary>
        public StatusCode Write(string nddaName, object value, int address)
        {
            // Same as the single-item overload above, but routed through the address-taking Write.
            Guard.StringNotNullOrEmpty(nddaName, "nddaName");

            var itemsToWrite = new ItemValueCollection();
            ItemResultCollection itemResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            itemsToWrite.Add(new ItemValue { Name = nddaName, Value = value });
            var status = Write(new OperationContext(), itemsToWrite, out itemResultCollection, out diagnosticInfoCollection, address);
            if (itemResultCollection.Count > 0)
                status = itemResultCollection[0].StatusCode;
            return status;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToRead"></param>
        /// <param name="valueResultCollection"></param>
        /// <param name="diagnosticInfoCollection"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection valueResultCollection, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            valueResultCollection = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            var itemValueResults = new ItemValueResult[itemsToRead.Count];
            var diagnosticInfo = new DiagnosticInfo[itemsToRead.Count];

            // Forwards the device address; this overload has no null check on _DataSource.
            var status = _DataSource.Read(context, itemsToRead, itemValueResults, diagnosticInfo, address);

            foreach (var result in itemValueResults)
            {
                // Only results with a name and a non-null value update their container and appear
                // in the output, so a caller sees a null read as a missing entry.
                if (result != null && !string.IsNullOrWhiteSpace(result.Name) && result.Value != null)
                {
                    var container = GetOrCreateValueContainer(result.Name);
                    if (container != null)
                        container.UpdateValue(result);
                    valueResultCollection.Add(result);
                }
                else if (EnumDataItem.Multimatrixwindow && result != null && !string.IsNullOrWhiteSpace(result.Name) && result.Value == null)
                {
                    var dd = GetDataItemDefinition(result.Name);
                    if (dd != null)
                        dd.ReadingNull = true;
                }
            }

            foreach (var info in diagnosticInfo)
            {
                if (diagnosticInfoCollection != null)
                {
                    diagnosticInfoCollection.Add(info);
                }
            }

            return status;
        }

		public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
		{
			// The outputs are created before the null check, so callers get empty collections
			// rather than null when no data source is present.
			values = new ItemValueResultCollection();
			diagnosticInfo = new DiagnosticInfoCollection();

			var itemValueResults = new ItemValueResult[itemsToRead.Count];
			var diagnosticInfo1 = new DiagnosticInfo[itemsToRead.Count];


			// Connection may be close during a write operation ( ex close Device) before this operation started
			if (_DataSource == null)
				return StatusCode.Bad;

			var status = _DataSource.Read(context, itemsToRead, itemValueResults, diagnosticInfo1);

			foreach (var result in itemValueResults)
			{
				if (result != null && !string.IsNullOrWhiteSpace(result.Name) && result.Value != null)
				{
					var container = GetOrCreateValueContainer(result.Name);
					if (container != null)
						container.UpdateValue(result);
					values.Add(result);
				}
				else if (EnumDataItem.Multimatrixwindow && result != null && !string.IsNullOrWhiteSpace(result.Name) && result.Value == null)
				{
					var dd = GetDataItemDefinition(result.Name);
					if (dd != null)
						dd.ReadingNull = true;
				}
			}

			foreach (var info in diagnosticInfo1)
			{
				if (diagnosticInfo != null)
					diagnosticInfo.Add(info);
			}

			return status;
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="nddaName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public StatusCode Read(string nddaName, out object value)
        {
            // Uses a default OperationContext.
            return Read(nddaName, new OperationContext(), out value);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="nddaName"></param>
        /// <param name="context"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public StatusCode Read(string nddaName, OperationContext context, out object value)
        {
            // value stays null on any failure; an ArgumentOutOfRangeException maps to its own
            // status code, and any other exception maps to Bad.
            Guard.StringNotNullOrEmpty(nddaName, "nddaName");
            DiagnosticInfoCollection diagnosticInfoCollection;
            ItemValueResultCollection valueResultCollection;
            var requestItems = new ItemCollection();
            var status = StatusCode.Bad;
            value = null;
            try
            {
                var item = new Item { Name = nddaName };
                requestItems.Add(item);
                value = null;
                status = Read(context, requestItems, out valueResultCollection, out diagnosticInfoCollection);
                if ((valueResultCollection != null) && (valueResultCollection.Count > 0) && (valueResultCollection[0] != null))
                    value = valueResultCollection[0].Value;
            }
            catch (ArgumentOutOfRangeException exp)
            {
                status = new StatusCode(0x80AE0000u);
                log.Error("Error while reading items " + requestItems.ToString(), exp);
            }
            catch (Exception exp)
            {
                status = StatusCode.Bad;
                log.Error("Error while reading items " + requestItems.ToString(), exp);
            }
            return status;
        }

        /// <summary>
        /// 
        /// </summary>
		public void Disconnect()
        {
            // The data source is disconnected, flagged as a manual disconnect and disposed, then
            // ShutDown runs even without a data source; isStopped is not set here, so the worker
            // threads keep running until Stop.
            if (_DataSource != null)
            {
                _DataSource.Disconnect();
                _DataSource.isManualDisconnect = true;
                _DataSource.Dispose();
            } 
            ShutDown();
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual void ShutDown()
        {
            // Containers and features are closed before their collections are cleared; later calls
            // to GetOrCreateValueContainer or GetOrCreateFeature rebuild them on demand, and one
            // exception ends the whole cleanup.
            try
            {
                foreach (var container in _ValueContainerCollection)
                    container.Close();

                _ValueContainerCollection.Clear();

                foreach (var pair in _featureDictionary)
                {
                    pair.Value.Close();
                }
                _featureDictionary.Clear();
            }
            catch (Exception exp)
            {
                log.Error("Exception Captured", exp);
            }
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="expression"></param>
		/// <returns></returns>
		public bool IsProtocolFeatureEnabled(string expression)
		{
            // Picks one checker by the first enabled connection feature in the order Modbus, HART,
            // simulation, and otherwise the offline checker.
            if(IsFeatureEnabled("IsModbus"))
                return IsFeatureAvailabeforModbus(expression);

            if(IsFeatureEnabled("IsHart"))
                return IsFeatureAvailabeforHart(expression);

            if (IsFeatureEnabled("IsSimulation"))
                return IsFeatureAvailabeforSimulation(expression);
                
            return IsFeatureAvailabefoOffline(expression);
		}

        public bool IsFeatureAvailabeforModbus(string expressionString)
        {
            // A null expression counts as available for every protocol, unlike IsFeatureSetMatch,
            // which returns false for null.
            if (expressionString == null)
                return true;

            // Splits on the words And and Or and strips parentheses, then scans the terms in
            // order: the own protocol name returns true at once, its "Not" form returns false at
            // once, and any other protocol name only lowers the default; "(IsHart Or IsModbus)"
            // gives true, "IsHart" gives false and "IsOther" gives true.
            string[] strFeatures = expressionString.Split(new string[] { "And", "Or" }, StringSplitOptions.RemoveEmptyEntries);

            var value = true;
            foreach (var Feature in strFeatures)
            {
                var currentFeature = Feature.Replace('(', ' ').Replace(')', ' ').Trim();
                if (currentFeature == "IsModbus")
                    return true;
                else if (currentFeature == "Not IsModbus")
                    return false;
                else if (currentFeature == "IsHart" || currentFeature == "IsSimulation" || currentFeature == "IsOffline")
                    value = false;
            }
            return value;
        }
        public bool IsFeatureAvailabeforHart(string expressionString)
        {
            if (expressionString == null)
                return true;

            string[] strFeatures = expressionString.Split(new string[] { "And", "Or" }, StringSplitOptions.RemoveEmptyEntries);

            var value = true;
            foreach (var Feature in strFeatures)
            {
                var currentFeature = Feature.Replace('(', ' ').Replace(')', ' ').Trim();
                // Same scan as the Modbus version with IsHart as the own protocol; for example
                // "IsModbus Or IsHart" gives true because IsHart returns before the scan ends.
                if (currentFeature == "IsHart")
                    return true;
                else if (currentFeature == "Not IsHart")
                    return false;
                else if (currentFeature == "IsModbus" || currentFeature == "IsSimulation" || currentFeature == "IsOffline")
                    value = false;
            }
            return value;
        }
        public bool IsFeatureAvailabeforSimulation(string expressionString)
        {
            if (expressionString == null)
                return true;

            string[] strFeatures = expressionString.Split(new string[] { "And", "Or" }, StringSplitOptions.RemoveEmptyEntries);

            var value = true;
            foreach (var Feature in strFeatures)
            {
                var currentFeature = Feature.Replace('(', ' ').Replace(')', ' ').Trim();
                // Same scan with IsSimulation as the own protocol; "Not IsSimulation" anywhere
                // before an own-protocol term gives false.
                if (currentFeature == "IsSimulation")
                    return true;
                else if (currentFeature == "Not IsSimulation")
                    return false;
                else if (currentFeature == "IsModbus" || currentFeature == "IsHart" || currentFeature == "IsOffline")
                    value = false;
            }
            return value;
        }
        public bool IsFeatureAvailabefoOffline(string expressionString)
        {
            if (expressionString == null)
                return true;

            string[] strFeatures = expressionString.Split(new string[] { "And", "Or" }, StringSplitOptions.RemoveEmptyEntries);

            var value = true;
            foreach (var Feature in strFeatures)
            {
                var currentFeature = Feature.Replace('(', ' ').Replace(')', ' ').Trim();
                // Same scan with IsOffline as the own protocol; an expression naming only other
                // protocols gives false.
                if (currentFeature == "IsOffline")
                    return true;
                else if (currentFeature == "Not IsOffline")
                    return false;
                else if (currentFeature == "IsModbus" || currentFeature == "IsSimulation" || currentFeature == "IsHart")
                    value = false;
            }
            return value;
        }
		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public bool IsFeatureEnabled(string name)
		{
			// Null or empty names and names with no entry in featureSection give false; otherwise
			// the cached feature decides.
			if (string.IsNullOrEmpty(name))
				return false;
			var value = false;
			var feature = GetOrCreateFeature(name);
			if (feature != null)
				value = feature.IsFeatureEnabled(name);
			return value;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="expressionString"></param>
		/// <returns></returns>
		public bool IsFeatureSetMatch(string expressionString)
		{
			// A new FeatureExpression is built for every call and evaluated against this device.
			if (expressionString == null)
				return false;

			var expression = new FeatureExpression(this);
			return expression.Evaluate(expressionString);
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public DataItemDefinition GetDataItemDefinition(string name)
        {
            try
            {
                if (name.Contains("//*CurveNumber"))
                    name = name.Split(new string[] { "//*CurveNumber" }, StringSplitOptions.RemoveEmptyEntries)[0];
                // An empty name throws here and ends in the catch below, which logs and returns
                // null; a null NDDADeviceConfiguration also gives null.
                Guard.StringNotNullOrEmpty(name, "name");
                if (NDDADeviceConfiguration != null)
                {
                    var section = NDDADeviceConfiguration.GetSection("dataItemSection");
                    return section.GetElement(name) as DataItemDefinition;
                }

            } catch ( Exception exp)
            {
                log.Error("Terminal Image Could not found", exp);
            }

            return null;
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		/// <param name="widgetname"></param>
		/// <returns></returns>
		public ElementDefinition GetElementDefinition(string name, string widgetname)
		{
			
			try
			{
				Guard.StringNotNullOrEmpty(name, "name");
                DeviceConfiguration.GetWidgetDefinition(widgetname);
                return null;
            }
			catch (Exception exp)
			{
				log.Error("Terminal Image Could not found", exp);
			}

			return null;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public GroupDefinition GetGroupDefinition(string name)
		{
			try
			{
				// Reads groupSection from DeviceConfiguration; a missing section or name throws
				// inside the try and comes back as null.
				Guard.StringNotNullOrEmpty(name, "name");
                var section = DeviceConfiguration.GetSection("groupSection");
                return section.GetElement(name) as GroupDefinition;
            }
			catch (Exception exp)
			{
				log.Error("Exception Captured", exp);
			}

			return null;
		}

		public T ConvertTo<T>(object sourceValue) where T : IConvertible
		{
			// Convert.ChangeType throws when the value cannot become T, for example
			// OverflowException for ConvertTo<ushort>(-1) and FormatException for a non-numeric
			// string to int.
			return (T)Convert.ChangeType(sourceValue, typeof(T));
		}

        public T ReadValue<T>(string itemName) where T : IConvertible
        {
            Guard.StringNotNullOrEmpty(itemName, "itemName");
            var value = default(object);
            // Goes through the single-item Read, so the read also updates that item's value
            // container.
            var result = Read(itemName, out value);
	        try
	        {
		        // A good status with a non-null value is converted; a conversion error is logged
		        // and falls through to the default below.
		        if (StatusCode.IsGood(result) && value != null)
		        {
			        return ConvertTo<T>(value);
		        }
	        }
	        catch (Exception ex)
	        {
		        log.Error($"ClientNDDADevice.cs :: ReadValue() - Exception is {ex.Message}");
	        }

            // Failed reads, null values and conversion errors all give T converted from 0, so 0,
            // "0" or false, and callers cannot tell them from a real zero.
            return ConvertTo<T>(0);
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="itemName"></param>
		/// <returns></returns>
		public T ReadValue<T>(string itemName, OperationContext context) where T : IConvertible
		{
			Guard.StringNotNullOrEmpty(itemName, "itemName");
			DiagnosticInfoCollection diagInfo;
			ItemValueResultCollection values;
			var items = new ItemCollection();
			var value = default(object);
			try
			{
				var item = new Item(itemName);
				items.Add(item);
				// Compares with StatusCode.Good by equality, while the overload above uses
				// StatusCode.IsGood; any other status leaves value null and gives T converted from
				// 0.
				if (Read(context, items, out values, out diagInfo) == StatusCode.Good)
				{
					if (values != null && values.Count > 0 && values[0] != null)
					{
						value = values[0].Value;
					}
				}
			}
			catch (ArgumentOutOfRangeException exp)
			{
				log.Error("Error while reading items " + items.ToString(), exp);
			}
			catch (Exception exp)
			{
				log.Error("Error while reading items " + items.ToString(), exp);
			}
			if (value != null)
				return ConvertTo<T>(value);

			return ConvertTo<T>(0);
		}
        /// <summary>
        /// 
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsDeviceValueEqualsTo<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // The comparison runs from the argument's side, so equality holds when the device
            // value converts to the same value; a failed read compares against 0.
            return value.CompareTo(ReadValue<T>(itemName)) == 0;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsDeviceValueGreaterThan<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // value.CompareTo(device) < 0 means the device value is the larger: with the device at
            // 7, IsDeviceValueGreaterThan(name, 5) is true and IsDeviceValueGreaterThan(name, 7)
            // is false.
            return value.CompareTo(ReadValue<T>(itemName)) < 0;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsDeviceValueLessorThan<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // True when the device value is below the argument; with the device at 3 and an
            // argument of 5, 5.CompareTo(3) is positive.
            return value.CompareTo(ReadValue<T>(itemName)) > 0;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsDeviceValueGreaterThanOrEqualTo<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // True when the device value is at least the argument; a failed read counts as 0, so
            // an argument of 0 gives true.
            return value.CompareTo(ReadValue<T>(itemName)) <= 0;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsDeviceValueLessorThanOrEqualTo<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // True when the device value is at most the argument; with the device at 5 and an
            // argument of 5 the comparison is 0 and the result is true.
            return value.CompareTo(ReadValue<T>(itemName)) >= 0;
        }

		private static readonly string GroupSectionName = "groupSection";
		public ItemCollection GetItemCollectionFromGroup(Group group)
		{
			// Copies only item names into new Item objects; a null group gives an empty
			// collection.
			var itemCollection = new ItemCollection();

            if (group != null)
            {
                foreach (var item in group.ItemList)
                {
                    var newItem = new Item();
                    newItem.Name = item.Name;
                    itemCollection.Add(newItem);
                }
            }

			return itemCollection;
		}
		public ItemCollection GetItemCollectionFromGroup(string groupName)
		{
			// GetGroup has already dropped items whose include-if condition is false, so those
			// names are not requested.
			var group = GetGroup(groupName);
			return GetItemCollectionFromGroup(group);
		}
        /// <summary>
        /// 
        /// </summary>
        public void Stop()
        {
            //💡This event is called while unloading software
            isStopped = true;
            // The loops notice the flags on their next check; the include-if loop may take up to
            // about ten seconds because of its sleeps, and no thread is joined here.
            includeIfSubscriptionStopped = true;
            IsStoppedSubscription = true;
            //Removes all the subscriptions and the requestqueue that is already present
            RemoveAllSubscription();
            // Queued requests are marked cancelled and completed without their callbacks running,
            // so callers polling IsCompleted are released.
            ClearRequestQueue();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToRead"></param>
        /// <param name="deviceReadcallback"></param>
        /// <returns></returns>
        public IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback)
        {
            var asyncResult = new DeviceReadWriteAsyncResult();
            var request = new ReadRequest();
            request.Context = context;
            request.ItemsToRead = itemsToRead;
            request.Callback = deviceReadcallback;
            request.AsyncResult = asyncResult;

            // A null or empty request completes synchronously and its callback is not invoked;
            // otherwise ReaderThread runs it later and invokes the callback on that thread.
            if (itemsToRead == null)
            {
                asyncResult.IsCompleted = true;
                asyncResult.CompletedSynchronously = true;
                return asyncResult;
            }

            if (itemsToRead.Count == 0)
            {
                asyncResult.IsCompleted = true;
                asyncResult.CompletedSynchronously = true;
                return asyncResult;
            }
            // From here the caller can poll the returned result's IsCompleted or pass it to
            // CancelRequest.
            _RequestQueue.Enqueue(request);
            return asyncResult;
        }
        /// <summary>
        /// CancelRequest
        /// </summary>
        /// <param name="result"></param>
        public void CancelRequest(IAsyncResult result)
        {
            // A request still in the queue is completed without running; one already executing
            // still reads or writes, but its callback is skipped.
            var deviceReadWriteAsyncResult = result as DeviceReadWriteAsyncResult;
            if (deviceReadWriteAsyncResult != null)
            {
                deviceReadWriteAsyncResult.CancelRequest = true;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToWrite"></param>
        /// <param name="deviceReadcallback"></param>
        /// <returns></returns>
        public IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceReadcallback)
        {
            var asyncResult = new DeviceReadWriteAsyncResult();
            var request = new WriteRequest();
            request.Context = context;
            request.ItemsToWrite = itemsToWrite;
            request.Callback = deviceReadcallback;
            request.AsyncResult = asyncResult;

            // Same early completion rules as ReadAsync: a null or empty collection returns a
            // completed result without invoking the callback.
            if (itemsToWrite == null)
            {
                asyncResult.IsCompleted = true;
                asyncResult.CompletedSynchronously = true;
                return asyncResult;
            }

            if (itemsToWrite.Count == 0)
            {
                asyncResult.IsCompleted = true;
                asyncResult.CompletedSynchronously = true;
                return asyncResult;
            }
            _RequestQueue.Enqueue(request);
            return asyncResult;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="readRequest"></param>
        /// <exception cref="Exception"></exception>
        protected void ExecuteRequest(ReadRequest readRequest)
        {
            ItemValueResultCollection valueResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            var status = StatusCode.Good;
            // ReadAsync already filters empty collections, so this check matters only for requests
            // built elsewhere.
            if (readRequest.ItemsToRead.Count > 0)
            {
                try
                {
                    status = Read(readRequest.Context, readRequest.ItemsToRead, out valueResultCollection, out diagnosticInfoCollection);
                }
                catch (Exception exp)
                {
                    log.Error("Exception occurred while calling Read", exp);
                    status = StatusCode.Bad ;
                    //Insert what ever that we have with status code as bad
                    foreach (var itemName in readRequest.ItemsToRead.Select(itemName => itemName.Name))
                    {
                        if (!valueResultCollection.Contains(itemName))
                        {
                            valueResultCollection.Add(new ItemValueResult(itemName, 0x80000000u) { });
                            diagnosticInfoCollection.Add(new DiagnosticInfo());
                        }
                    }
                }

                // A request cancelled while it was executing skips its callback but is still
                // marked completed below.
                if (!readRequest.AsyncResult.CancelRequest)
                {
                    try
                    {
                        readRequest.Callback.Invoke(status, valueResultCollection, diagnosticInfoCollection);
                    }
                    catch (Exception exp)
                    {
                        log.Error("Exception in readRequest.Callback", exp);
                    }
                }
                readRequest.AsyncResult.IsCompleted = true;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="writeRequest"></param>
        protected void ExecuteRequest(WriteRequest writeRequest)
        {
            ItemResultCollection resultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            var status = StatusCode.Good;

            try
            {
                // Unlike the read path there is no empty check here; WriteAsync already completes
                // empty requests itself.
                status = Write(writeRequest.Context, writeRequest.ItemsToWrite, out resultCollection, out diagnosticInfoCollection);
            }
            catch (Exception exp)
            {
                log.Error("Exception occurred while calling Write", exp);
                status = StatusCode.Bad;
                //Insert what ever that we have with status code as bad
                foreach (var itemName in writeRequest.ItemsToWrite.Select(itemName => itemName.Name))
                {
                    if (!resultCollection.Contains(itemName))
                    {
                        resultCollection.Add(new ItemResult(new Item(itemName), 0x80000000u) { });
                        diagnosticInfoCollection.Add(new DiagnosticInfo());
                    }
                }
            }

            // Same cancellation rule as reads: the write has happened, only the callback is
            // skipped.
            if (!writeRequest.AsyncResult.CancelRequest)
            {
                try
                {
                    writeRequest.Callback.Invoke(status, resultCollection, diagnosticInfoCollection);
                }
                catch (Exception exp)
                {
                    log.Error("Exception in writeRequest.Callback", exp);
                }
            }
            writeRequest.AsyncResult.IsCompleted = true;
        }


        /// <summary>
        /// Waits for incoming requests
        /// </summary>
        private bool _ReaderStarted = false;
		/// <summary>
		/// Shared by ReadAsync and WriteAsync, which enqueue, by ReaderThread, which dequeues, and
		/// by ClearRequestQueue, which drains it on Stop.
		/// </summary>
		protected ProLink.Core.Common.Util.PriorityQueue<Request> _RequestQueue = new ProLink.Core.Common.Util.PriorityQueue<Request>();
        private void ReaderThread()
        {
            // Signals Initialize, which spins until this flag is set before starting the
            // subscription thread.
            _ReaderStarted = true;
            while (!isStopped)
            {
                Request request = null;
                try
                {
                    // One request is handled per pass followed by a 5 ms sleep in the finally
                    // block, so queued requests run one at a time and the idle loop wakes every 5
                    // ms.
                    if (_RequestQueue.Count > 0)
                    {
                        request = _RequestQueue.Dequeue();
                        if (request == null)
                            continue;

                        // Requests without an AsyncResult are dropped, since nothing could report
                        // their completion or cancellation.
                        if (request.AsyncResult == null)
                            continue;

                        //check to see if request was canceled by caller
                        if (request.AsyncResult.CancelRequest)
                        {
                            log.Debug("Request canceled by caller");
                            request.AsyncResult.IsCompleted = true;
                            continue;
                        }

                        if (request is ReadRequest)
                            ExecuteRequest(request as ReadRequest);
                        else if (request is WriteRequest)
                            ExecuteRequest(request as WriteRequest);

                        request.AsyncResult.IsCompleted = true;
                    }
                }
                catch (Exception exp)
                {
                    log.Error("Error while while processing read/write data from server", exp);
                    // Marks the failed request completed so a caller polling IsCompleted does not
                    // wait forever.
                    if (request != null)
                        request.AsyncResult.IsCompleted = true;
                }
                finally
                {
                    Thread.Sleep(5);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public int SubscriptionCount { get { return _SubscriptionCollection.Count; } }
	    /// <summary>
	    /// Holds the last instance made by CreateSubscription, which Dispose disposes;
	    /// CreateSubscription replaces it on each call.
	    /// </summary>
	    private DeviceDataIntervalSubscription _DeviceDataIntervalSubscripition;
	    private bool _SubscriptionStarted;
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public IDeviceDataSubscription CreateSubscription()
        {
            // Uses a new GUID string as the name, so each call makes a distinct subscription.
            return CreateSubscription(Guid.NewGuid().ToString());
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public IDeviceDataSubscription CreateSubscription(string name)
        {
            // The new subscription is not added to _SubscriptionCollection, so SubscriptionThread
            // does not run it until AddSubscription is called with it.
            _DeviceDataIntervalSubscripition = new DeviceDataIntervalSubscription(name, this);
            return _DeviceDataIntervalSubscripition;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IDeviceDataSubscription GetOrCreateSubscription(string name)
        {
            // The contains-check and the add happen under one lock, so two threads asking for the
            // same name get the same subscription; AddSubscription takes the same lock again,
            // which a Monitor allows for the owning thread.
            lock (_subscriptionLock)
            {
                if (_SubscriptionCollection != null && _SubscriptionCollection.Contains(name))
                    return GetSubscription(name);
                // Built against Context.Device rather than this instance.
                IDeviceDataSubscription subscription = new DeviceDataIntervalSubscription(name, Context.Device);
                AddSubscription(subscription);
                return subscription;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="subscription"></param>
        public void AddSubscription(IDeviceDataSubscription subscription)
        {
            lock (_subscriptionLock)
            {
                // Any exception from the add, such as one the collection raises for a duplicate
                // name, is logged and the subscription is not stored.
                try
                {
                    _SubscriptionCollection.Add(subscription);
                }
                catch (Exception exp)
                {
                    log.Error("Exception captured in ClientNDDADevice :: AddSubscription(IDeviceDataSubscription subscription):" + exp.Message);
                }
            }

        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IDeviceDataSubscription GetSubscription(string name)
        {
            if (_SubscriptionCollection != null && _SubscriptionCollection.Contains(name))
                return _SubscriptionCollection[name];
            return null;
        }
        /// <summary>
        /// Starts all the subscriptions placed in the _SubscriptionCollection
        /// </summary>
        public void StartAllSubscription()
        {
            lock (_subscriptionLock)
            {
                // Each subscription is subscribed and has its last-read time reset; a failing one
                // is logged and the rest still start.
                foreach (var item in _SubscriptionCollection)
                {
                    try
                    {
                        item.Subscribe();
                        item.UpdateLastReadTime();
                    }
                    catch (Exception exp)
                    {
                        log.Error("Exception captured in ClientNDDADevice: StartAllSubscription::" + exp.Message);
                    }
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="subscription"></param>
        public void RemoveSubscription(IDeviceDataSubscription subscription)
        {
            lock (_subscriptionLock)
            {
                // The subscription is unsubscribed before it leaves the collection, so it stops
                // even if the removal throws.
                subscription.Unsubscribe();
                try
                {
                    _SubscriptionCollection.Remove(subscription);
                }
                catch (Exception exp)
                {
                    log.Error("error while removing subscription", exp);
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="subscriptionId"></param>
        public void RemoveSubscription(string subscriptionId)
        {
            var subscription = GetSubscription(subscriptionId);
            if (subscription != null)
                RemoveSubscription(subscription);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="subscription"></param>
        public void PauseSubscription(IDeviceDataSubscription subscription)
        {
            // Unsubscribes but keeps the subscription in the collection, so StartAllSubscription
            // can start it again.
            subscription.Unsubscribe();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="subscriptionId"></param>
        public void PauseSubscription(string subscriptionId)
        {
            var subscription = GetSubscription(subscriptionId);
            if (subscription != null)
                subscription.Unsubscribe();
        }
        /// <summary>
        /// 
        /// </summary>
        public void RemoveAllSubscription()
        {
            lock (_SubscriptionCollection)
            {
                // Iterates a copy from GetSubscriptions so RemoveSubscription can change the live
                // collection inside the loop; the final Clear empties whatever was not removed.
                foreach (var subscription in GetSubscriptions())
                {
                    subscription.Unsubscribe();
                    RemoveSubscription(subscription);
                }
                _SubscriptionCollection.Clear();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public void PauseAllSubscription()
        {
            lock (_subscriptionLock)
            {
                // Every subscription stays in the collection, so StartAllSubscription resumes them
                // all.
                foreach (var item in _SubscriptionCollection)
                {
                    item.Unsubscribe();
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private DeviceDataSubscriptionCollection GetSubscriptions()
        {
            // The copy is made under the lock and returned, so callers iterate without holding the
            // lock while other threads add or remove subscriptions.
            var subscriptions = new DeviceDataSubscriptionCollection();
            lock (_subscriptionLock)
            {
                foreach (var info in _SubscriptionCollection)
                {
                    subscriptions.Add(info);
                }
            }
            return subscriptions;
        }
        /// <summary>
        /// Waits for Subscription to expire to execute 
        /// </summary>
        private void SubscriptionThread()
        {
            _SubscriptionStarted = true;
            while (!isStopped)
            {
                try
                {
                    // Each pass runs every subscription that is active and expired on this thread,
                    // so a slow Execute delays the others; isStopped is checked again for each one
                    // so Stop takes effect within the pass.
                    foreach (var subscription in GetSubscriptions())
                    {
                        try
                        {
                            if (subscription.IsActive && subscription.IsExpired && !isStopped)
                                subscription.Execute();
                        }
                        catch (Exception exp)
                        {
                            log.Error("Terminal Image Could not found", exp);
                        }
                    }
                }
                catch (Exception exp)
                {
                    log.Error("Exception Captured", exp);
                }
                finally
                {
                    Thread.Sleep(5);
                }
            }
        }

		/// <summary>
		/// Execution Operations for Include condition on Controls According to New Implementation with change event - Testing 
		/// </summary>
		/// 
        private void IncludeIfSubscriptionThread()
        {
            //💡 The delay was added to bypass the reading of version number before the licence number is entered
            Thread.Sleep(5000);
			// Set while the connection reports NotConnected so that the first pass after
			// reconnection waits an extra ten seconds before evaluating expressions.
			bool IsonlineConnected = false;
			while (!includeIfSubscriptionStopped)
			{
				try
				{
					if (DataSource.GetCommunicationStatus() == ConnectionStatus.NotConnected)
					{
						IsonlineConnected = true;
						// Together with the sleep in the finally block, a disconnected device is
						// checked about every ten seconds.
						Thread.Sleep(5000);
					}
					else
					{
						if (IsonlineConnected)
                        {
							IsonlineConnected = false;
							Thread.Sleep(10000);
						}

						// Each feature name listed in an active widget's IncludeIfCollection is
						// evaluated about every five seconds; the names come from
						// RegisterControlWithIncludeRule.
						foreach (var widget in GetActiveWidget())
						{
							foreach (var expression in widget.IncludeIfCollection)
							{
								if (!string.IsNullOrEmpty(expression))
								{
									// Names not defined in featureSection give null and are
									// skipped.
									IFeature feature = GetOrCreateFeature(expression);
									if (feature != null)
									{
										bool IsEnabled = IsFeatureSetMatch(expression);

										// GetOrCreateFeature put this name into both dictionaries
										// when it created the feature, so the indexer reads here
										// find it; the previous value moves to OldValueDic before
										// the new one is stored.
										feature.OldValueDic[expression] = feature.CurrentValueDic[expression];
										feature.CurrentValueDic[expression] = IsEnabled;

										List<string> features = new List<string>();
										features.Add(expression);
										// Called on every pass whether or not the value changed;
										// FeatureChanged only inserts or removes a control when
										// its presence disagrees with its condition, so repeated
										// calls with the same result change nothing.
										FeatureChanged(features, IsEnabled);
									}
								}
							}
						}
					}

				}
				catch (Exception exp)
				{
					log.Error("Exception captured in ClientNDDADevice: IncludeIfSubscriptionThread()::" + exp.Message);
				}
				finally
				{
					Thread.Sleep(5000);
				}
			}
        }

		/// <summary>
		/// Execution Operations for Include condition on Controls According to New Implementation
		/// </summary>
		public void RegisterControl(IProLinkControl control)
		{
			// Each feature named in EnableIf or VisibleIf gets this control as a value; a control
			// without a Definition is not registered.
			if (control.Definition != null)
			{
				if (!string.IsNullOrEmpty(control.Definition.EnableIf))
				{
					var parser = new ExpressionParser(control.Definition.EnableIf);

					foreach (var feature in parser.FeatureList)
					{
						_EnableIfdictionary.Add(feature, control);
					}
				}

				if (!string.IsNullOrEmpty(control.Definition.VisibleIf))
				{
					var parser = new ExpressionParser(control.Definition.VisibleIf);

					foreach (var feature in parser.FeatureList)
					{
						_VisibleIfdictionary.Add(feature, control);
					}
				}
			}
		}

		public void RegisterControlWithIncludeRule(IProLinkControl parentControl, ControlDefinition Controldefinition , IDeviceWidget widget)
		{
			try
			{
				// One entry is shared by every feature key below, and a feature named in both the
				// parent's and the control's expressions gets the same entry twice.
				var includeIfControl = new IncludeIfControlDefinition(parentControl, Controldefinition, widget);

				if (parentControl.Definition != null && !string.IsNullOrEmpty(parentControl.Definition.IncludeIf))
				{
					var parser = new ExpressionParser(parentControl.Definition.IncludeIf);

					foreach (var feature in parser.FeatureList)
					{
						// Adding the feature to the widget's IncludeIfCollection is what makes
						// IncludeIfSubscriptionThread evaluate it.
						if(!widget.Widget.IncludeIfCollection.Contains(feature))
							widget.Widget.IncludeIfCollection.Add(feature);

						if (!_IncludeIfdictionary.ContainsKey(feature))
						{
							var lstControls = new List<IncludeIfControlDefinition>();
							lstControls.Add(includeIfControl);
							_IncludeIfdictionary.Add(feature, lstControls);
						}
						else 
						{
							// Every list stored under the key is flattened into one, the new entry
							// is appended, and the key's values are replaced by that single list;
							// for example a key holding [A] becomes [A, B].
							var refreshedlist = new List<IncludeIfControlDefinition>();
							foreach (var list in _IncludeIfdictionary[feature])
							{
								foreach (var lstControl in list)
								{
									refreshedlist.Add(lstControl);
								}
							}

							refreshedlist.Add(includeIfControl);
							_IncludeIfdictionary[feature].Clear();
							_IncludeIfdictionary.Add(feature, refreshedlist);
						}
					}

				}

				if (Controldefinition != null && !string.IsNullOrEmpty(Controldefinition.IncludeIf))
				{
					var parser = new ExpressionParser(Controldefinition.IncludeIf);

					foreach (var feature in parser.FeatureList)
					{
						// This branch checks widget and widget.Widget for null before touching
						// IncludeIfCollection.
						if (widget != null && widget.Widget != null && !widget.Widget.IncludeIfCollection.Contains(feature))
							widget.Widget.IncludeIfCollection.Add(feature);

						if (!_IncludeIfdictionary.ContainsKey(feature))
						{
							var lstControls = new List<IncludeIfControlDefinition>();
							lstControls.Add(includeIfControl);
							_IncludeIfdictionary.Add(feature, lstControls);
						}
						else
						{
							// Same merge as in the parent branch, keeping a single list per
							// feature key.
							var refreshedlist = new List<IncludeIfControlDefinition>();
							foreach (var list in _IncludeIfdictionary[feature])
							{
								foreach (var lstControl in list)
								{
									refreshedlist.Add(lstControl);
								}
							}

							refreshedlist.Add(includeIfControl);
							_IncludeIfdictionary[feature].Clear();
							_IncludeIfdictionary.Add(feature, refreshedlist);
						}
					}
				}
			}
			catch (Exception exp)
			{
				log.Error("Exception captured in ClientNDDADevice: RegisterControlWithIncludeRule()::" + exp.Message);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="features"></param>
		/// <param name="IsEnabled"></param>
		public void FeatureChanged(List<string> features, bool IsEnabled)
		{
			try
			{
				// Only features that have include-if entries are visited, and entries whose widget
				// is no longer returned by Context.GetWidget are skipped.
				foreach (var feature in features.Where(featureName => _IncludeIfdictionary.ContainsKey(featureName)))
				{
					foreach (var controls in _IncludeIfdictionary[feature])
					{
						foreach (var control in controls)
						{
							if (Context.GetWidget(control._DeviceWidget.Name) != null)
							{
								var lstcontrol = control.ProLinkControl as IProLinkContainerControl;
								// Presence is decided from the control's own full IncludeIf
								// expression, so a control whose expression combines several
								// features is judged on all of them, not only on the feature that
								// was passed in.
								var isConditionSatisfied = IsFeatureSetMatch(control.ControlDefinition.IncludeIf);
								// A control counts as present when the container already holds one
								// with the same definition name; it is removed when present but
								// failing, inserted at its ElementIndex when absent but passing,
								// and otherwise left alone.
								var existingControl = lstcontrol.ControlList.FirstOrDefault(cl => cl.Definition.Name == control.ControlDefinition.Name);
								if (existingControl != null && !isConditionSatisfied)
								{
										//💡This will remove the controls from the widget(this includes both _MonitorControlCollection and dynamicControlCollection) if the include condition is not satisfied
										lstcontrol.RemoveControl(control.ControlDefinition.Name);
								}
								else if (existingControl == null && isConditionSatisfied)
								{
									lstcontrol.InsertControl(control.ControlDefinition, control.ControlDefinition.ElementIndex);
								}
							}
						}
					}
				}
			}
			catch (Exception exp)
			{
				log.Error("Exception captured in ClientNDDADevice: FeatureChanged()::" + exp.Message);
			}
		}

        /// <summary>
        /// Removes control from _IncludeIfdictionary
        /// </summary>
        /// <param name="DeviceWidget"></param>
        public void RemoveControl(IDeviceWidget DeviceWidget)
        {
            try
            {
                // Scans every feature's list and removes the first entry whose widget is this one;
                // a widget with two entries in the same list keeps the second.
                if (DeviceWidget == null || _IncludeIfdictionary == null)
                    return;
                foreach (var value in _IncludeIfdictionary.Values)
                {
                    var resultantlist = value.FirstOrDefault(lst => lst._DeviceWidget == DeviceWidget);
                    if (resultantlist != null)
                        value.Remove(resultantlist);
                }
            }
            catch (Exception exp)
            {
                log.Error("Exception captured in ClientNDDADevice: RemoveControl()::" + exp.Message);
            }
        }





		#endregion IDevice Members

		#region IFormatterManager Members
        /// <summary>
        /// 
        /// </summary>
	    private Dictionary<string, IValueFormatter> _Formatters = new Dictionary<string, IValueFormatter>();
        /// <summary>
        /// Returns New Instance of Formatter According to the Name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
		public IValueFormatter GetFormatter(string name)
		{
            // Returns the single shared instance built in InitializeFormatters, not a new one;
            // unknown names fall back to "Generic", and if no formatter of that name was loaded
            // the dictionary indexer throws.
            if (_Formatters.ContainsKey(name))
                return _Formatters[name];
            return _Formatters["Generic"];
		}

		#endregion IFormatterManager Members
        /// <summary>
        /// 
        /// </summary>
		public IDeviceContext Context { get; set; }

		#region IDataItemManager Members
        /// <summary>
        /// 
        /// </summary>
        private Dictionary<string, IDataItem> DataItemDictionary = new Dictionary<string, IDataItem>();
        /// <summary>
        /// Create BindableDataItem and places in Dictionary
        /// </summary>
        /// <param name="dataItemName"></param>
        /// <returns></returns>
        public DataItem GetorCreateBindableDataItem(string dataItemName)
		{
            // A cached item is returned first; otherwise the definition's TypeOf picks the
            // concrete type, a CompactContainer is given the definition, this device and the
            // resource provider, and the resolved item is cached under its name.
            if (DataItemDictionary.ContainsKey(dataItemName))
                return DataItemDictionary[dataItemName] as DataItem;

            if (!string.IsNullOrWhiteSpace(dataItemName))
            {
                IDataItem dataItem = null;
                var definition = GetDataItemDefinition(dataItemName);
                if (definition == null)
                {
                    log.Error("Could not found data item definition for " + dataItemName);
                    // Without a definition nothing is cached, so the lookup is repeated on the
                    // next call.
                    return null;
                }

                var type = NDDADeviceConfiguration.GetConfigElementType(definition.TypeOf);
                var container = new CompactContainer();
                container.AddComponentInstance("dataItemDefinition", typeof(DataItemDefinition), definition);
				container.AddComponentInstance("device", typeof(ClientNDDADevice), this);
				container.AddComponentInstance("stringProvider", typeof(IResourceProvider), Context.ResourceProvider);
				container.AddComponent("IBindableDataItem", typeof(IDataItem), type);
                try
                {
                    dataItem = container.Resolve<IDataItem>();
                    DataItemDictionary[dataItemName] = dataItem;
                    // The resolved item is cached even if it is not a DataItem, in which case this
                    // call and later ones return null.
                    return dataItem as DataItem;
                }
                catch (Exception exp)
                {
                    // A failed resolution is logged and not cached, so later calls try again.
                    log.Error("Error while creating BindableDataItem: " + dataItemName, exp);
                }
            }

			return null;
		}
        /// <summary>
        /// Create BindableDataItem no need to place in PulblicDictionary
        /// </summary>
        /// <param name="dataItemName"></param>
        /// <returns></returns>
        public DataItem CreateBindableDataItem(string dataItemName)
        {
            // Builds a new item even when one is cached and stores it over the cached entry, so
            // later GetorCreateBindableDataItem calls return this newer instance.
            if (!string.IsNullOrWhiteSpace(dataItemName))
            {
                IDataItem dataItem = null;
                var definition = GetDataItemDefinition(dataItemName);
                if (definition == null)
                {
                    log.Error("Could not found data item definition for " + dataItemName);
                    return null;
                }

                var type = NDDADeviceConfiguration.GetConfigElementType(definition.TypeOf);
                var container = new CompactContainer();
                container.AddComponentInstance("dataItemDefinition", typeof(DataItemDefinition), definition);
                container.AddComponentInstance("device", typeof(ClientNDDADevice), this);
                container.AddComponentInstance("stringProvider", typeof(IResourceProvider), Context.ResourceProvider);
                container.AddComponent("IBindableDataItem", typeof(IDataItem), type);
                try
                {
                    dataItem = container.Resolve<IDataItem>();
                    DataItemDictionary[dataItemName] = dataItem;
                    return dataItem as DataItem;
                }
                catch (Exception exp)
                {
                    log.Error("Error while creating BindableDataItem: " + dataItemName, exp);
                }
            }

            return null;
        }

		#endregion IDataItemManager Members
        /// <summary>
        /// 
        /// </summary>
        private Dictionary<string, IFeature> _featureDictionary = new Dictionary<string, IFeature>();
        /// <summary>
        /// Returns The Feature Instance and Creates New One it is not present in Dictionary
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IFeature GetOrCreateFeature(string name)
		{
            // Returns null while the configuration is not loaded or after Dispose has cleared the
            // dictionary.
            if (this.DeviceConfiguration == null || _featureDictionary == null)
            {
                log.Error("ClientNDDADevice :: GetOrCreateFeature : DeviceConfiguration or _FeatureDictionary is Null");
                return null;
            }

            if (_featureDictionary.ContainsKey(name))
            {
                return _featureDictionary[name];
            }

            // The feature section is fetched again for every feature that has to be built; names
            // not defined in it give null.
            _FeatureSection = DeviceConfiguration.GetSection(FEATURE_SECTION);
            if (_FeatureSection == null)
            {
                log.Error("ClientNDDADevice :: GetOrCreateFeature : _FeatureSection is Null");
                return null;
            }

            if (!_FeatureSection.ContainsElement(name))
            {
                return null;
            }

            var definition = _FeatureSection.GetElement(name) as FeatureDefinition;
            if (definition == null)
            {
                return null;
            }

            var value = definition.Value;
            // A null or empty Value becomes an empty string so the container always has a string
            // to inject.
            if (string.IsNullOrEmpty(value))
                value = "";

            try
            {
                var type = TypeLoader.LoadType(definition.Type);
                if (type != null)
                {
                    IFeature feature = null;
                    //create singleton instance if requested and was already loaded
                    if (definition.InstanceType == "Singleton")
                    {
                        foreach (var singletonFeature in _featureDictionary.Values)
                        {
                            if (type == singletonFeature.GetType())
                            {
                                feature = singletonFeature;
                                break;
                            }
                        }
                    }

                    if (feature != null)
                    {
                        _featureDictionary[name] = feature;

                        //initialize feature
                        if (feature.OldValueDic == null)
                            feature.OldValueDic = new Dictionary<string, object>();
                        if (feature.CurrentValueDic == null)
                            feature.CurrentValueDic = new Dictionary<string, object>();

                        // New names are seeded with null in both dictionaries so
                        // IncludeIfSubscriptionThread can copy the current value into the old one
                        // before any value exists.
                        feature.OldValueDic[name] = null;
                        feature.CurrentValueDic[name] = null;

                        return feature;
                    }

                    // The feature type is resolved with three named instances: the definition's
                    // value string, this device and the device configuration.
                    var container = new CompactContainer();
                    container.AddComponentInstance("value", typeof(string), value);
                    container.AddComponentInstance(GetType().ToString(), typeof(ClientNDDADevice), this);
                    container.AddComponentInstance(DeviceConfiguration.GetType().ToString(), typeof(DeviceConfiguration), this.DeviceConfiguration);
                    container.AddComponent(typeof(IFeature).ToString(), typeof(IFeature), type);
                    feature = container.Resolve<IFeature>();

                    if (feature != null)
                    {
                        _featureDictionary[name] = feature;

                        //singleton instance is not created, so initialize feature
                        feature.InitializeFeature();

                        //initialize feature
                        if (feature.OldValueDic == null)
                            feature.OldValueDic = new Dictionary<string, object>();
                        if (feature.CurrentValueDic == null)
                            feature.CurrentValueDic = new Dictionary<string, object>();

                        feature.OldValueDic[name] = null;
                        feature.CurrentValueDic[name] = null;                       

                        return feature;
                    }
                }
            }
            catch (Exception exp)
            {
                // Failures while loading or resolving the type are logged and give null, so
                // IsFeatureEnabled reports false for that name.
                log.Error("Error in creating feature " + name + " type : " + definition.Type, exp);
            }

			return null;
		}
        /// <summary>
        /// 
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public Group GetGroup(string groupName)
        {

            // An empty group with the requested name is returned when the configuration, section
            // or element is missing, and any exception while filling it is swallowed, leaving the
            // items added so far.
            var group = new Group(groupName);

            if (DeviceConfiguration != null)
            {
                var section = DeviceConfiguration.GetSection(GroupSectionName);
                try
                {
                    if (section != null)
                    {
                        var sectiondefinition = section.GetElement(groupName);

                        if (sectiondefinition != null)
                        {
                            // Each child is cast to GroupItemDefinition, so a child of another
                            // type throws and the group stops at that point.
                            foreach (GroupItemDefinition item in sectiondefinition.Children)
                            {
                                var name = item.Name;
                                var includeIF = item.IncludeIf;

                                var dataitemdefinition = this.Context.Device.GetDataItemDefinition(name);
                                // Items with an include-if expression are added only when it
                                // evaluates true; items without one are always considered.
                                if (!string.IsNullOrEmpty(includeIF))
                                {
                                    var expression = new FeatureExpression(this);
                                    if (expression.Evaluate(includeIF))
                                    {
                                        if (dataitemdefinition != null)
                                        {
                                            // Label choice: a prefix label joined with the item's
                                            // own label or the definition label, otherwise the
                                            // item's own label, otherwise a dynamic label, and
                                            // last the definition label.
                                            if (!string.IsNullOrWhiteSpace(dataitemdefinition.PrefixLabel))
                                            {
                                                if (!string.IsNullOrWhiteSpace(item.Label))
                                                {
                                                    group.AddItem(new GroupItemName(name, this.Context.ResourceProvider.GetString(dataitemdefinition.PrefixLabel) + " " + this.Context.ResourceProvider.GetString(item.Label), item.IsDefaultChecked));
                                                }
                                                else
                                                {
                                                    group.AddItem(new GroupItemName(name, this.Context.ResourceProvider.GetString(dataitemdefinition.PrefixLabel) + " " + this.Context.ResourceProvider.GetString(dataitemdefinition.Label), item.IsDefaultChecked));
                                                }
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrWhiteSpace(item.Label))
                                                {
                                                    group.AddItem(new GroupItemName(name, this.Context.ResourceProvider.GetString(item.Label), item.IsDefaultChecked));
                                                }
                                                else
                                                {
                                                    var label = this.Context.Device.GetDynamicLabel(dataitemdefinition.Name);
                                                    if (!string.IsNullOrWhiteSpace(label))
                                                    {
                                                        group.AddItem(new GroupItemName(name, label, item.IsDefaultChecked));
                                                    }
                                                    else if (Context.Device.IsFeatureEnabled("IsOrionRelativeDensity")
                                                         && dataitemdefinition.Name == "EDConcentration"
                                                         && Context.Device.Identity.SoftwareRevision >= 17)
                                                    {
                                                        group.AddItem(new GroupItemName(name, Context.ResourceProvider.GetString("GasPurityConcentration"), item.IsDefaultChecked));
                                                    }
                                                    else
                                                    {
                                                        group.AddItem(new GroupItemName(name, this.Context.ResourceProvider.GetString(dataitemdefinition.Label), item.IsDefaultChecked));
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                                // Items with no definition are kept, with their name
                                                // as label, only in the MVReadVariables and
                                                // MVSyncVars groups; elsewhere they are only logged.
                                                if (groupName == "MVReadVariables" || groupName == "MVSyncVars")    //MV
                                                    group.AddItem(new GroupItemName(name, name, item.IsDefaultChecked));
                                            log.Error("Group item: " + name + "Not found");
                                        }
                                    }
                                }
                                else
                                {
                                    if (dataitemdefinition != null)
                                    {
                                        if (!string.IsNullOrWhiteSpace(dataitemdefinition.PrefixLabel))
                                        {
                                            if (!string.IsNullOrWhiteSpace(item.Label))
                                            {
                                                group.AddItem(new GroupItemName(name, this.Context.ResourceProvider.GetString(dataitemdefinition.PrefixLabel) + " " + this.Context.ResourceProvider.GetString(item.Label), item.IsDefaultChecked));
                                            }
                                            else
                                            {
                                                group.AddItem(new GroupItemName(name, this.Context.ResourceProvider.GetString(dataitemdefinition.PrefixLabel) + " " + this.Context.ResourceProvider.GetString(dataitemdefinition.Label), item.IsDefaultChecked));
                                            }
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrWhiteSpace(item.Label))
                                            {
                                                group.AddItem(new GroupItemName(name, this.Context.ResourceProvider.GetString(item.Label), item.IsDefaultChecked));
                                            }
                                            else
                                            {
                                                var label = this.Context.Device.GetDynamicLabel(dataitemdefinition.Name);
                                                if (!string.IsNullOrWhiteSpace(label))
                                                {
                                                    group.AddItem(new GroupItemName(name, label, item.IsDefaultChecked));
                                                }
                                                else
                                                {
                                                    group.AddItem(new GroupItemName(name, this.Context.ResourceProvider.GetString(dataitemdefinition.Label), item.IsDefaultChecked));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (groupName == "MVReadVariables" || groupName == "MVSyncVars")    //MV
                                            group.AddItem(new GroupItemName(name, name, item.IsDefaultChecked));
                                        log.Error("Group item: " + name + "Not found");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
            return group;
        }

		#region IDeviceInformationInformation Members
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public DeviceInformationDefinition DeviceInformation
        {
            get
            {
                // Read from deviceInformationSection on every access; a missing section gives
                // null.
                var deviceInformation = DeviceConfiguration.GetSection("deviceInformationSection");

                if (deviceInformation != null)
                    return deviceInformation.GetElement("DeviceInformation") as DeviceInformationDefinition;

                return null;
            }
        }
		#endregion IDeviceInformationInformation Members

		#region Snippet Manager
        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
		public ControlDefinition GetSnippetDefinition(string name)
		{
			// Reads snippetsSection through Context.Device and returns null when the section is
			// missing or the element is not a ControlDefinition.
			var section = Context.Device.DeviceConfiguration.GetSection("snippetsSection");
            if (section != null)
			    return section.GetElement(name) as ControlDefinition;

            return null;
		}
		#endregion Snippet Manager

		#region IValueContainerManager Members
        /// <summary>
        /// GetOrCreateValueContainer
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IValueContainer GetOrCreateValueContainer(string name)
        {
            if (HasValueContainer(name))
                return GetValueContainer(name);

            // New containers are initialized before they are added, so other threads never get one
            // from the collection that has not been initialized.
            IValueContainer container = new ValueContainer(name, Context);
            container.Initialize();
            AddValueContainer(container);
            return container;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="container"></param>
        public void AddValueContainer(IValueContainer container)
        {
            try
            {
                // An existing container with the same name wins; the new one is silently not
                // added.
                if (_ValueContainerCollection != null && !HasValueContainer(container.Name))
                    _ValueContainerCollection.Add(container);
            }
            catch (Exception exp)
            {
                log.Error($"ClientNDDADevice :: ClientNDDADevice : AddValueContainer - Exception thrown is => {exp.Message}");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IValueContainer GetValueContainer(string name)
        {
            try
            {
                // Returns null for unknown names or after Dispose has cleared the collection.
                if (_ValueContainerCollection != null && _ValueContainerCollection.Contains(name))
                    return _ValueContainerCollection[name];
            }
            catch (Exception exp)
            {
                log.Error($"ClientNDDADevice :: ClientNDDADevice : GetValueContainer - Exception thrown is => {exp.Message}");
            }

            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool HasValueContainer(string name)
        {
            if (_ValueContainerCollection != null && _ValueContainerCollection.Contains(name))
                return true;

            return false;
        }
		#endregion IValueContainerManager Members

        /// <summary>
        /// GetPrintData
        /// </summary>
        /// <param name="printItem"></param>
        /// <returns></returns>
        public string GetPrintItemUnit(string printItem)
        {
            // Finds the item's unit item, returns formatted text for the special unit types, and
            // otherwise maps the read unit code through its enumeration; any failure, or no match,
            // returns an empty string.
            string value = String.Empty;
            try
            {

                object readValue = null;
                var nDNDAItem = Context.Device.NDDADeviceConfiguration.GetDataItemTag(printItem);
                if (nDNDAItem != null && nDNDAItem.ContainsElement("Unit"))
                {
                    var prop = nDNDAItem.GetElement("Unit") as PropertyDefinition;
                    var dataItemdefinition = Context.Device.GetDataItemDefinition(prop.Value);
                    if (dataItemdefinition != null)
                    {

                        // These unit types do not read the unit code here; each builds its
                        // bindable helper and returns that helper's formatted text.
                        if (dataItemdefinition.TypeOf == "CurveTempConcUnitDataItem")
                        {
                            var bindCurveTempConcObject = new CurveTempConcUnitDataItem(dataItemdefinition,
                                                               Context.Device,
                                                               Context.ResourceProvider);
                            return bindCurveTempConcObject.GetFormatedText();
                        }
                        else if (dataItemdefinition.TypeOf == "FixedUnitDataItem")
                        {
							return Context.ResourceProvider.GetString(dataItemdefinition.Label);
                        }
                        else if (dataItemdefinition.TypeOf == "PVUnitDataItem")
                        {
                            var bindPVObject = new BindablePVUnitDataItem(dataItemdefinition,
                                                                         Context.Device,
                                                                         Context.ResourceProvider);
                            bindPVObject.InitializePVUnit();
                            var returnValue = bindPVObject.GetFormatedText();
                            // A formatter named on the definition is applied to the PV unit text;
                            // GetFormatter falls back to "Generic" for unknown names.
                            if (!string.IsNullOrWhiteSpace(dataItemdefinition.Formatter))
                            {
                                var formatter = Context.Device.GetFormatter(dataItemdefinition.Formatter);
                                if (formatter != null)
                                    returnValue = formatter.Format(returnValue, "");
                            }

                            return returnValue;
                        }
                        else if (dataItemdefinition.TypeOf == "SpecialViscosityUnitDataItem")
                        {
                            var ViscosityType = new BindableViscosityUnitDataItem(dataItemdefinition,
                                                                        Context.Device,
                                                                        Context.ResourceProvider);

                            var itemValueResult = new ItemValueResult();
                            string formatedeValue = string.Empty;
                            itemValueResult.Name = dataItemdefinition.Name;
                            formatedeValue = ViscosityType.GetFormatedText();
                            // NUL padding is trimmed before whitespace so values read from
                            // fixed-length device strings compare and print cleanly.
                            formatedeValue = formatedeValue.Trim('\0');
                            itemValueResult.Unit = formatedeValue.Trim();
                            return itemValueResult.Unit.ToString();
                        }
                        //HotFix For printing unit
                        else if (dataItemdefinition.TypeOf == "PrimaryvariableunitDataItem")
                        {
                            var ViscosityType = new PrimaryvariableunitDataItem(dataItemdefinition,
                                                                       Context.Device,
                                                                       Context.ResourceProvider);
                            var itemValueResult = new ItemValueResult();
                            string formatedeValue = string.Empty;
                            itemValueResult.Name = dataItemdefinition.Name;
                            formatedeValue = ViscosityType.GetFormatedText();
                            formatedeValue = formatedeValue.Trim('\0');
                            itemValueResult.Unit = formatedeValue.Trim();
                            return itemValueResult.Unit.ToString();
                        }
                        // The unit code is read here, which also updates its value container; with
                        // no unit definition no read happens and readValue stays null.
                        Context.Device.Read(prop.Value, out readValue);
                    }

                    // With no read value the bindable data item's value is used instead; for
                    // MilliampInputSourceUnit on type codes 22, 70 and 71 its display Text is
                    // returned rather than the raw value.
                    if (readValue == null)
                    {
                        var dataItem = Context.Device.GetorCreateBindableDataItem(prop.Value);
                        if (dataItem != null && dataItem.Value != null)
                        {

                            if (dataItem.Name == "MilliampInputSourceUnit")
                            {
                                if (Identity.DeviceTypeCode == 22 || Identity.DeviceTypeCode == 70 ||
                                    Identity.DeviceTypeCode == 71)
                                {
                                    return dataItem.Text.ToString();
                                }
                            }

                            return dataItem.Value.ToString();
                        }
                        return value;
                    }

                    //Getting unit item
                    var unitItem = Context.Device.NDDADeviceConfiguration.GetDataItemTag(prop.Value);

                    if (unitItem != null && unitItem.ContainsElement("Enum"))
                    {
                        var enumProp = unitItem.GetElement("Enum") as PropertyDefinition;
                        //Getting unit Enum Item from unitItem
                        var unitEnum = Context.Device.NDDADeviceConfiguration.GetEnumeration(enumProp.Value);
                        if (unitEnum != null)
                        {
                            var specialUnitProp = Context.Device.GetorCreateBindableDataItem(prop.Value);

                            // The special-unit string is used for codes 251, 253 or 255 on a
                            // SpecialUnitDataItem that names a SpecialUnit item, and for code 249
                            // on type codes 58 or 115; otherwise the enumeration is searched.
                            if ((unitItem.TypeOf == "SpecialUnitDataItem" && (readValue.ToString() == "251" ||
                                readValue.ToString() == "253" || readValue.ToString() == "255") && !string.IsNullOrWhiteSpace(unitItem.SpecialUnit))
                                || ((Context.Device.Identity.DeviceTypeCode == 58
                                || Context.Device.Identity.DeviceTypeCode == 115) &&
                                (unitItem.TypeOf == "SpecialUnitDataItem" && readValue.ToString() == "249")))
                            {

                                var specialValue = default(object);

                                //get special unit parameter value
                                if (StatusCode.IsGood(Context.Device.Read(unitItem.SpecialUnit, out specialValue)) && specialValue != null)
                                    value = specialValue.ToString().Replace("\0", "").Trim();
                            }
                            else
                            {
                                foreach (ElementDefinition unit in unitEnum.Children.OfType<ElementDefinition>())
                                {
                                    // Matched by comparing the enumeration Value text with the
                                    // read value text; the label is returned as written, not
                                    // looked up in ResourceProvider, and the element name is used
                                    // when the label is blank.
                                    if (unit.Value.ToString() == readValue.ToString())
                                    {
                                        if (!string.IsNullOrWhiteSpace(unit.Label))
                                        {
                                            value = unit.Label;
                                            break;
                                        }
                                        value = unit.Name;
                                        break;
                                    }
                                }
                            }
                              
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                log.Error("Exception Captured", exp);
            }
            return value;
        }
        /// <summary>
        /// Get dicrete Batch current unit
        /// </summary>
        /// <remarks>
        /// this method will always return value based upon source value that is what is on device
        /// as well as on controls
        /// This method is used for primaruy batch units
        /// </remarks>
        /// <returns></returns>
        public string GetDiscreteBatchCurrentUnit()
        {
            // Flow source 0 selects the mass unit item and 5 the volume unit item, and any other
            // value gives an empty string; a failed read gives 0 and so selects mass.
            var value = Context.Device.ReadValue<ushort>("DiscreteBatchFlowSource");
            string formatedUnit = string.Empty;


            switch (value)
            {
                case 0:
                    formatedUnit = "StdOrSpclMassTotalOrInventUnitCode";
                    break;
                case 5:
                    formatedUnit = "StdOrSpclVolumeTotalOrInventUnitCode";
                    break;
                default:
                formatedUnit = string.Empty;
                break;
            }

          
            // Returns the enum item's display Text when it has a value; otherwise the method
            // returns the selected item name itself, for example
            // "StdOrSpclVolumeTotalOrInventUnitCode" for source 5.
            if (!string.IsNullOrEmpty(formatedUnit))
            {
                var message = GetorCreateBindableDataItem(formatedUnit) as EnumDataItem;               
                if (message != null && message.Value != null)
                {
                    return message.Text;
                }
            }
            return formatedUnit;
        }
        /// <summary>
        /// Gets the Batch config units tht ar pure primary units not temp cons giving currently coz of 
        /// constraints
        /// </summary>
        /// <returns></returns>
        public string GetPrimaryBatchUnits()
        {
            // Preset mode 0 gives "%", 1 gives the current flow-source unit, and anything else an
            // empty string; a failed read counts as 0 and gives "%".
            var value = Context.Device.ReadValue<ushort>("DiscreteBatchConfigurePresetsBy");
            string formatedUnit = string.Empty;


            switch (value)
            {
                case 0:
                    formatedUnit = "%";
                    break;
                case 1:
                    formatedUnit = GetDiscreteBatchCurrentUnit();
                    break;
                default:
                    formatedUnit = string.Empty;
                    break;
            }
            return formatedUnit;
        }
        
        /// <summary>
        /// Get dicrete Batch current unit
        /// </summary>
        /// <remarks>
        /// this method will always return value based upon source value that is what is on device
        /// as well as on controls
        /// This method is used for disresete batch units
        /// </remarks>
        /// <returns></returns>
        public string GetDynamicDiscreteBatchCurrentUnit()
        {
            
            string value = string.Empty;

            // Same flow-source choice as GetDiscreteBatchCurrentUnit, but this method reads the
            // unit code and maps it through its enumeration itself.
            var message = Context.Device.ReadValue<ushort>("DiscreteBatchFlowSource");
            string formatedUnit = string.Empty;

            switch (message)
            {
                case 0:
                    formatedUnit = "StdOrSpclMassTotalOrInventUnitCode";
                    break;
                case 5:
                    formatedUnit = "StdOrSpclVolumeTotalOrInventUnitCode";
                    break;
                default:
                    formatedUnit = string.Empty;
                    break;
            }

            if (!string.IsNullOrEmpty(formatedUnit))
            {
                
                var readValue = Context.Device.ReadValue<ushort>(formatedUnit);
               
                    var nDNDAItem = Context.Device.NDDADeviceConfiguration.GetDataItemTag(formatedUnit);
                    if (nDNDAItem != null && nDNDAItem.ContainsElement("Enum"))
                    {
                        var prop = nDNDAItem.GetElement("Enum") as PropertyDefinition;
                        if (prop != null)
                        {
                            var unitEnum = Context.Device.NDDADeviceConfiguration.GetEnumeration(prop.Value);
                            if (unitEnum != null)
                            {
                                // For a SpecialUnitDataItem with code 251 or 253 and a configured
                                // SpecialUnit item, that item's NUL-stripped text is returned,
                                // which is empty when the read fails; code 255 is not treated as
                                // special here.
                                if (nDNDAItem.TypeOf == "SpecialUnitDataItem")
                                {
                                    if (readValue.ToString() == "251" || readValue.ToString() == "253")
                                    {
                                        if (!string.IsNullOrWhiteSpace(nDNDAItem.SpecialUnit))
                                        {
                                            var specialValue = default(object);
                                            if (StatusCode.IsGood(Context.Device.Read(nDNDAItem.SpecialUnit,out specialValue)) && specialValue != null)
                                            {
                                                value = specialValue.ToString().Replace("\0", "").Trim();
                                            }
                                            return value;
                                        }
                                    }
                                }
                                // Otherwise the matching element's label is looked up through
                                // ResourceProvider, unlike GetPrintItemUnit, and its name is used
                                // when the label is blank; no match leaves an empty string.
                                foreach (ElementDefinition unit in unitEnum.Children.OfType<ElementDefinition>())
                                {
								   if (unit.Value.ToString() == readValue.ToString())
								   {
									   if (!string.IsNullOrWhiteSpace(unit.Label))
									   {
                                           value = Context.ResourceProvider.GetString(unit.Label);
                                         
									   }
									   else
									   {
										   value = unit.Name;
									   }

									   break;
								   }
                                }
                            }
                        }
                    }
                }
            return value;
        }



		/// <summary>
		/// RefreshItems
		/// </summary>
		/// <param name="itemCollections"></param>
		public void RefreshItems(params string[] itemCollections)
		{
			// Blank names are skipped; with no usable names the read is still issued with an empty
			// collection.
			var realTimeModeCollection = new ItemCollection();

			if (itemCollections != null)
			{
				foreach (var item in itemCollections)
				{
					if (!string.IsNullOrWhiteSpace(item))
					{
						realTimeModeCollection.Add(new Item(item));
					}
				}
			}
			// The results are discarded; the read is done only so the value containers of these
			// items are refreshed.
			Context.Device.Read(new OperationContext(), realTimeModeCollection, out ItemValueResultCollection IsValueResultCollection, out DiagnosticInfoCollection diagnosticInfoCollection);
		}

		public void DeviceTabActiveStateUpdate(Boolean deviceActiveState)
		{
			try
			{
				// Nothing happens without subscriptions.
				if (_SubscriptionCollection == null || _SubscriptionCollection.Count <= 0)
				{
					return;
				}

				bool IsModbusIP = false;
                // Applies only to Modbus devices whose BAUDRATE is 38400 or, when there is no
                // BAUDRATE entry, whose connection type is the TCP one.
                if (IsFeatureEnabled("IsModbus"))
                    IsModbusIP = Identity.ContainsKey("BAUDRATE") ? Identity["BAUDRATE"].ToString() == "38400" : Identity.ConnectionType == "galravio.modbus.serial.tcp";

				if (IsModbusIP)
				{
					lock (_subscriptionLock)
					{
						foreach (IDeviceDataSubscription subscription in _SubscriptionCollection)
						{
							if (subscription != null)
							{
								if (deviceActiveState)
								{
									// An active tab restores each subscription's normal rate; an
									// inactive one slows it: an interval above 15 gets 25 added,
									// for example 500 becomes 525, and anything else becomes 25.
									subscription.RestorePublishingIntervalRate();
								}
								else
								{
									subscription.RefreshPublishingIntervalRate(subscription.PublishingInterval > 15 ? subscription.PublishingInterval + 25 : 25);
								}
							}
						}
					}
				}
			}
			catch (Exception exp)
			{
				log.Error(exp);
			}
		}

        private void ClearRequestQueue()
        {
            // Each queued request is marked cancelled, completed and completed synchronously
            // without running or invoking its callback, so pollers stop waiting.
            if (!(_RequestQueue == null || _RequestQueue.Count <= 0))
            {
                while (_RequestQueue.Count != 0)
                {
                    Request requests = _RequestQueue.Dequeue();
                    if (requests != null && requests.AsyncResult != null)
                    {
                        requests.AsyncResult.CancelRequest = true;
                        requests.AsyncResult.IsCompleted = true;
                        requests.AsyncResult.CompletedSynchronously = true;
                    }
                }
            }
        }

        ///<summary>
        /// GetModelName
        ///</summary>
        public void GetModelName()
        {
            // Simulation and offline connections decide the model from VersionRF when it has at
            // least four characters; shorter or missing values take the configuration label and
            // leave Identity unchanged.
            bool is8732em = false;
            //🆘84505 - CONNECTION_TYPE_SIMULATION support
            if (Identity.ConnectionType.Contains("simulation") || Identity.ConnectionType.Contains("offline"))
            {
                if (Identity.ContainsKey("VersionRF") && Identity.VersionRF.Length >= 4)
                {
                    is8732em = Is8732EM_Model();
                }
                else
                {
                    _DeviceName = DeviceInformation.Label;
                    return;
                }
            }
            else
            {
                // Online connections choose the first model string when FieldDeviceVersion is
                // absent or FieldDeviceRevision is above 3, unless the device is on Modbus with a
                // revision below 43.
                is8732em = (!Identity.ContainsKey("FieldDeviceVersion") || Identity.FieldDeviceRevision > 3) &&
                    !(IsFeatureEnabled("IsModbus") && Identity.SoftwareRevision < 43);
          
            }

            if (is8732em)
           {
                // Both the cached device name and the Identity name and model are overwritten with
                // the chosen string.
                _DeviceName = Identity.DeviceName = "8712EM/8732EM";
                Identity.DeviceModel = "8712EM/8732EM";
           }
            else
           {
               _DeviceName = Identity.DeviceName = "8732ES";
               Identity.DeviceModel = "8732ES";
           }
        }

        /// <summary>
        /// Is8732EM_Model
        /// </summary>
        /// <returns></returns>
        private bool Is8732EM_Model()
        {
            // Only the first three characters count: "5.4", "5.5" and "4.4" give true, "5.2",
            // "5.3" and "4.2" give false, and any other prefix gives true, so "5.31" gives false
            // and "6.0" gives true.
            bool is8732em = false;
            //CONNECTION_TYPE_SIMULATION support
            switch (Identity.VersionRF.Substring(0, 3))
            {
                //8732EM V5/V4 
                case "5.4":
                case "5.5":
                case "4.4":
                    is8732em = true;
                    break;
                //8732ES V5/V4
                case "5.2":
                case "5.3":
                case "4.2":
                    is8732em = false;
                    break;
                default:
                    is8732em = true;
                    break;
            }
            return is8732em;
        }


		#region IDisposable Members

        protected override void Dispose(bool disposable)
        {
            // Dispose does not set isStopped, so the loops started by Initialize keep running
            // unless Stop was called; after it, most collections are null and methods using them
            // no longer work.
            if (disposable)
            {
                if (_ValueContainerChangeNotifyWorker != null)
                {
                    // CancelAsync only sets the worker's cancellation request; the DoWork loop
                    // itself watches isStopped.
                    _ValueContainerChangeNotifyWorker.CancelAsync();
                    _ValueContainerChangeNotifyWorker.DoWork -= new DoWorkEventHandler(_ValueContainerChangeNotifyWorker_DoWork);
                    _ValueContainerChangeNotifyWorker.ProgressChanged -= new ProgressChangedEventHandler(_ValueContainerChangeNotifyWorker_ProgressChanged);
                    _ValueContainerChangeNotifyWorker.Dispose();
                    _ValueContainerChangeNotifyWorker = null;
                }

                if (GetMeterVerificationBaselineCollection != null && GetMeterVerificationBaselineCollection.BaselineCollection != null)
                {
                    GetMeterVerificationBaselineCollection.BaselineCollection.Dispose();
                    GetMeterVerificationBaselineCollection = null;
                }
				
                if (_SubscriptionCollection != null)
                {
                    _SubscriptionCollection.Dispose();
                    _SubscriptionCollection = null;
                }

                if (_ValueContainerCollection != null)
                {
                    _ValueContainerCollection.Dispose();
                    _ValueContainerCollection = null;
                }

                if (_MonitorGroupCollection != null)
                {
                    _MonitorGroupCollection.Dispose();
                    _MonitorGroupCollection = null;
                }

                // Each cached feature is disposed before the dictionary is cleared and set to
                // null, after which GetOrCreateFeature returns null.
                if (_featureDictionary != null)
                {
                    foreach (var item in _featureDictionary)
                    {
                        if (item.Value != null)
                        {
                            item.Value.Dispose();
                        }
                    }
                    _featureDictionary.Clear();
                    _featureDictionary = null;
                }


                if (_FeatureSection != null)
                {
                    _FeatureSection.Dispose();
                    _FeatureSection = null;
                }

                if (_Formatters != null)
                {
                    var enumerator = _Formatters.GetEnumerator();

                    while (enumerator.MoveNext())
                    {
                        var formatter = enumerator.Current.Value;
                        if (formatter != null)
                            formatter.Dispose();
                    }
                    _Formatters.Clear();
                    _Formatters = null;
                }

                // Widgets that implement IWidget are disposed, but the Widgets collection itself
                // is not cleared.
                if (Widgets != null)
                {
                    var enumerator = Widgets.GetEnumerator();

                    while (enumerator.MoveNext())
                    {
                        var widget = enumerator.Current as IWidget;
                        if (widget != null)
                            widget.Dispose();
                    }
                }

                if (_DeviceDataIntervalSubscripition != null)
                {
                    _DeviceDataIntervalSubscripition.Dispose();
                    _DeviceDataIntervalSubscripition = null;
				}

                if (_deviceConfiguration != null)
                {
                    _deviceConfiguration.Dispose();
                    _deviceConfiguration = null;
                }

                if (DataItemDictionary != null)
                {
                    var enumerator = DataItemDictionary.GetEnumerator();
                    {
                        while (enumerator.MoveNext())
                        {
                            if (enumerator.Current.Value != null)
                            {
                                var disposeabledDataItem = enumerator.Current.Value as IDisposable;
                                if (disposeabledDataItem != null)
                                    disposeabledDataItem.Dispose();
                            }
                        }
                    }
                    DataItemDictionary.Clear();
                    DataItemDictionary = null;
                }

                // Containers still waiting in the queue are disposed without their change events
                // being raised.
                if (PublishChangeNotificationQueue != null)
                {
                    var enumerator = PublishChangeNotificationQueue.GetEnumerator();

                    while (enumerator.MoveNext())
                    {
                        var container = enumerator.Current as IValueContainer;
                        if (container != null)
                            container.Dispose();
                    }

                    PublishChangeNotificationQueue.Clear();
                    PublishChangeNotificationQueue = null;
                }

                if (_ValueContainerCollection != null)
                {
                    _ValueContainerCollection.Dispose();
                    _ValueContainerCollection = null;
                }

                if (DynamiclabelDictionary != null)
                {
                    DynamiclabelDictionary.Clear();
                    DynamiclabelDictionary = null;
                }
                IsPelvatoLongRunningOperation = null;
                IsFileTransferOperation = null;
                Settings = null;

                // Controls registered for EnableIf and VisibleIf are disposed, while the
                // include-if dictionary is only cleared because its entries point at controls
                // owned elsewhere.
                DisposeControlsInMultiDictionary(_EnableIfdictionary);
                _EnableIfdictionary = null;

                DisposeControlsInMultiDictionary(_VisibleIfdictionary);
                _VisibleIfdictionary = null;

                if (_IncludeIfdictionary != null)
                {
                    _IncludeIfdictionary.Clear();
                    _IncludeIfdictionary = null;
                }
            }

            // The base class always runs its own disposal, whether or not disposable is true.
            base.Dispose(disposable);
        }

        private void DisposeControlsInMultiDictionary(MultiDictionary<string, IProLinkControl> controlDictionary)
        {
            // A null dictionary is ignored; otherwise every non-null control under every key is
            // disposed and the dictionary is emptied.
            if (controlDictionary == null)
                return;

            foreach (var pair in controlDictionary)
            {
                foreach (var control in pair.Value)
                {
                    if (control != null)
                        control.Dispose();
                }
            }
            controlDictionary.Clear();
        }

		#endregion



	}
}
