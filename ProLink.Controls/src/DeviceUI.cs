/*
 * Connects one device to the shell UI. It builds a per-device context and a child Unity container,
 * puts a dashboard view into the "DeviceRegion", and turns use-case and widget names into
 * launchers, confirmation boxes or dashboard widgets. When the dashboard loads, a worker task sets
 * up subscriptions and byte-order settings while the UI thread loads the startup widgets and shows
 * device warnings, and then an update check runs. Use-case requests pass through the event
 * aggregator's LaunchUseCaseEvent. Every instance receives each request, but only the instance
 * whose device ID matches acts on it. InitializeUI reads Context, so Initialize, which builds
 * Context, has to run before it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Gigasoft.ProEssentials.Enums;
using InversionOfControl;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Logging;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Composite.Regions;
using Unity;
using Unity.Lifetime;
using ProLink.Controls.UserControls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.Infrastructure.Events;
using ProLink.MessageBox;
using ProLink.UI;

using ProLink.Controls;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Net;

namespace ProLink.Controls
{
	/// <summary>
	/// Device controller that also serves as the use-case controller for its own dashboard,
	/// launchers and context.
	/// </summary>
	public class DeviceUI : ClientNDDADevice, IDeviceUI, IDisposable
	{
		//Composite
		private readonly IEventAggregator _eventAggregator;
		/// <summary>
		/// Application-wide container, used to resolve shared services such as licensing and the
		/// connection service.
		/// </summary>
		private readonly IUnityContainer _ApplicationContainer;
		/// <summary>
		/// Child of the application container, created once for each device. Registrations made
		/// here, such as this instance as ClientNDDADevice, stay local to the device, and objects
		/// resolved from it can receive this device.
		/// </summary>
		private readonly IUnityContainer _DeviceContainer;
		/// <summary>
		/// Created in LoadWidgets when the dashboard loads and used by the RFMVReportLauncher use
		/// case, so it is null until then.
		/// </summary>
		private DeviceWidget _DeviceWidget;


        public IRegionManager _regionManager { get; set; }

        /// <summary>
        /// NLog logger named after this class.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();


		/// <summary>
		/// The child container is created here, so each DeviceUI has its own scope for the whole of
		/// its life.
		/// </summary>
		public DeviceUI(IUnityContainer unityContainer, IEventAggregator eventAggregator, IRegionManager regionManager, IDataSource dataSource) : base(dataSource)
		{
			_eventAggregator = eventAggregator;
            _ApplicationContainer = unityContainer;
			this._DeviceContainer = this._ApplicationContainer.CreateChildContainer();

            this._regionManager = regionManager;

            // Every DeviceUI subscribes to the same shared event, so a request published by one
            // device reaches every instance, and LaunchUseCaseEvent filters them by device ID.
            LaunchUseCaseEvent launchEvent = _eventAggregator.GetEvent<LaunchUseCaseEvent>();
            if (launchEvent != null)
            {
                // The handler runs on the UI thread because it may open views and dialogs. Passing
                // true makes the aggregator keep a strong reference, so this instance stays
                // reachable and subscribed for as long as the event holds it.
                launchEvent.Subscribe(LaunchUseCaseEvent, ThreadOption.UIThread, true);
            }
        }

        /// <summary>
        /// Forwards the value unchanged to LoadingPopUpVisibility subscribers, which decide what it
        /// means.
        /// </summary>
        public override void PublishLoadingindicator(int value)
        {
            _eventAggregator.GetEvent<LoadingPopUpVisibility>().Publish(value);
        }

        public Object DeviceIcon{ get; protected set; }

        public Object ConnectionTypeIcon { get; protected set; }

        /// <summary>
        /// Builds DeviceIcon from the device information's small image path, resolved to an
        /// absolute path. If DeviceInformation is null, nothing is set. A conversion failure is
        /// only logged and leaves the icon unchanged.
        /// </summary>
        private void _InitializeDeviceIcon()
        {
            try
            {
                if (DeviceInformation != null)
                {
                    ImageSourceConverter cvt = new ImageSourceConverter();
                    this.DeviceIcon = (ImageSource)cvt.ConvertFrom(ProLinkPath.GetAbsoultePath(DeviceInformation.SmallImagePath));
                }
            }
            catch(Exception Err)
            {
                    log.Error<Exception>("Error in loading connecting type icon ", Err);
            }
        }

        private void _InitializeConnectionType()
        {
            try
            {
                // Looks up an application resource keyed by the device type. The as-cast gives
                // null when the resource is not an ImageSource.
                this.ConnectionTypeIcon = Application.Current.Resources[Identity.DeviceType] as ImageSource;
            }
            catch (Exception Err)
            {
                log.Error<Exception>("Error in loading connecting type icon ", Err);
            }
        }

        /// <summary>
        /// Each step catches and logs its own errors, so a failed device icon does not stop the
        /// connection-type icon from loading.
        /// </summary>
        protected void InitializeImages()
        {
            _InitializeDeviceIcon();
            _InitializeConnectionType();
        }

		/// <summary>
		/// Handler for LaunchUseCaseEvent. It ignores requests that have no device or data source,
		/// and requests meant for another device ID.
		/// </summary>
		private void LaunchUseCaseEvent( UseCaseInfo useCaseInfo )
		{

            if( useCaseInfo != null && useCaseInfo.Device != null && useCaseInfo.Device.DataSource != null
                && useCaseInfo.Device.Identity.DeviceID == Identity.DeviceID )
            {
                // A request whose ActionType is "Launcher" goes straight to LaunchLauncher.
                // Anything else, including a null action, goes through LaunchUseCase. For example,
                // LaunchUseCase("MeterVerificationLauncher") publishes with "Launcher", so the
                // round trip ends in LaunchLauncher and does not publish again.
                if( !String.IsNullOrEmpty( useCaseInfo.ActionType ) && useCaseInfo.ActionType == "Launcher" )
                {
                    LaunchLauncher( useCaseInfo.Name );
                }
                else
                {
                    LaunchUseCase( useCaseInfo.Name );
                }
            }    
        }

        /// <summary>
        /// Sends the request through the aggregator instead of calling directly, so the work
        /// happens in LaunchUseCaseEvent on the UI thread and only on the matching device.
        /// </summary>
        public void LaunchUseCaseOnUI( string useCaseName, string actionType )
        {
            LaunchUseCaseEvent launchEvent = _eventAggregator.GetEvent<LaunchUseCaseEvent>();
            if( launchEvent != null )
            {
                launchEvent.Publish( new UseCaseInfo( useCaseName, this, actionType ) );
            }
        }

		public DeviceDashboardView DeviceDashboard { get; set; }
		public DeviceMainViewModel DeviceModel { get; set; }

		/// <summary>
		/// Registers this device in the child container and then finds or creates its dashboard in
		/// "DeviceRegion". If the region lookup gives null, no dashboard is set.
		/// </summary>
		protected void InitializeUI()
		{
			// Registered before the dashboard is resolved, so the DeviceDashboardView and anything
			// it pulls from the child container get this instance as its ClientNDDADevice.
			_DeviceContainer.RegisterInstance<ClientNDDADevice>(this, new ContainerControlledLifetimeManager());

			IRegion deviceRegion = _regionManager.Regions["DeviceRegion"];
			if (deviceRegion != null)
			{
				String viewName = this.DataSource.Identity.UID.ToString();
				// Views are keyed by the device UID plus "DeviceBasePanel", so calling this again
				// for the same device reuses the existing view instead of adding another.
				this.DeviceDashboard = (DeviceDashboardView)deviceRegion.GetView(viewName + "DeviceBasePanel");
				if (DeviceDashboard == null)
				{
					// A new dashboard is wired with this controller and the device context before
					// Initialize, and is added to the region only afterwards.
					DeviceDashboard = this._DeviceContainer.Resolve<DeviceDashboardView>();
				    DeviceDashboard.UseCaseController = this;
				    DeviceDashboard.Context = this.Context;
				    DeviceDashboard.SetDeviceContext(this.Context);
				    DeviceDashboard.Initialize();
					deviceRegion.Add(DeviceDashboard, viewName + "DeviceBasePanel");
				}

				// The view is activated whether it was new or reused. The Loaded and Unloaded
				// handlers are attached on every call.
				deviceRegion.Activate(DeviceDashboard);
				DeviceDashboard.Loaded += new RoutedEventHandler(DeviceDashboard_Loaded);
				DeviceDashboard.Unloaded += new RoutedEventHandler(DeviceDashboard_Unloaded);
			}


		}

		/// <summary>
		/// Handler for the dashboard's Unloaded event.
		/// </summary>
		void DeviceDashboard_Unloaded(object sender, RoutedEventArgs e)
		{
			//Ensure the Loaded event is called only once.
			DeviceDashboard.Loaded -= new RoutedEventHandler(DeviceDashboard_Loaded);
		}

		/// <summary>
		/// Three steps follow, in order: a background task for data setup, UI-thread work for
		/// widgets and warnings, and then the update check. The background task is not awaited, so
		/// it can still be running while widgets load.
		/// </summary>
		void DeviceDashboard_Loaded(object sender, RoutedEventArgs e)
		{
		     // Runs on the default scheduler, so the device reads and subscriptions in
		     // InitializeOnDashBoardLoaded stay off the UI thread.
		     Task _TaskDashboardLoaded = Task.Factory.StartNew(() =>
                                        {
                                            InitializeOnDashBoardLoaded();
                                        });

		    try
		    {
                // Uses the UI thread's scheduler so that LoadWidgets and ShowWarningWindow can
                // create views and modal dialogs. Wait blocks until both have finished.
                TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                if (scheduler != null)
                {
                    Task task = Task.Factory.StartNew(() =>
                    {
                            LoadWidgets();
                            ShowWarningWindow();
                    }, CancellationToken.None, TaskCreationOptions.LongRunning, scheduler);
                    // Errors from widget loading or warning dialogs are only logged at debug
                    // level, and checkforupdates still runs afterwards.
                    task.Wait();
                    if (task.IsFaulted)
                        throw new AggregateException(task.Exception);
                }
            }
            catch (AggregateException aggregateException)
            {
                foreach (Exception ex in aggregateException.Flatten().InnerExceptions)
                {
                    this.log.Debug<Exception>("Exception caught while loading dashbaoard", ex.InnerException);
                }
            }
            
            checkforupdates();
		}
        /// <summary>
        /// Returns true only if a stream from a fixed web address opens. Any exception, such as a
        /// network or DNS failure, gives false. The call blocks until the request completes or
        /// fails.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                using (var stream = client.OpenRead("https://www.google.com"))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        public void checkforupdates()
        {
            // Reads the update flag from Settings.ini in the application folder.
            IniFile _file = new IniFile(ProLinkPath.ApplicationPath + "\\Settings.ini");
            var value = _file.ReadValue("General", "IsCheckForUpdate");
            // Only the exact text "1" turns the check on. Because of short-circuit evaluation, the
            // network probe runs only when the flag is set. The dialog is modal and owned by the
            // shared main owner window.
            if (value == "1" && CheckForInternetConnection() == true)
            {
                ProLinkCheckforSetupUpdates popupwindow = new ProLinkCheckforSetupUpdates(this._DeviceContainer);
                   popupwindow.Owner = ProlinkWindowOwner.WindowOwner;
                    popupwindow.ShowDialog();
            }
        }
        /// <summary>
        /// Shows up to three modal notices, in order, for the listed device type codes, and only
        /// while the device is neither simulated nor offline.
        /// </summary>
        private void ShowWarningWindow()
        {
            if (Identity.DeviceTypeCode == 70
               || Identity.DeviceTypeCode == 71
               || Identity.DeviceTypeCode == 72
               || Identity.DeviceTypeCode == 73
               || Identity.DeviceTypeCode == 75
               || Identity.DeviceTypeCode == 74
               || Identity.DeviceTypeCode == 78
               || Identity.DeviceTypeCode == 76
               || Identity.DeviceTypeCode == 79
               || Identity.DeviceTypeCode == 82)
            {
                // Comparing with != true treats a false result and a non-true result the same way.
                if(IsFeatureEnabled("IsSimulation") !=true && IsFeatureEnabled("IsOffline")!= true)
                {
                    // The feature list window opens only when the license value is non-zero and
                    // ShowFeatureList returns true.
                    if (ReadValue<uint>("FeatureKeyCodeLicense") != 0)
                    {
                        ProLinkPopupWindow popupwindow = new ProLinkPopupWindow(this);
                        popupwindow.Owner = ProlinkWindowOwner.WindowOwner;
                        popupwindow.ShowInTaskbar = false;
                        if(popupwindow.ShowFeatureList())
                         popupwindow.ShowDialog();
                     }

                    // Separate from the feature list, so both windows can appear one after the
                    // other.
                    if (ReadValue<bool>("Register5591Bit2"))
                    {
                        CPUpgradePopupWindow popupwindow = new CPUpgradePopupWindow(this);
                        popupwindow.LaunchWindow();
                    }

                    if (IsFeatureEnabled("IsModbus"))
                    {
                 // Only for Modbus devices with this flag set: a message box whose checkbox is
                 // hidden. Its OK button triggers BtnOK_Click.
                 if (ReadValue<bool>("Register5591Bit3"))
                    {
                         string msgString = Context.ResourceProvider.GetString("Newcoredetectedmessage");
                         string titleString = string.Empty;
                         ProlinkMsgCheckbox prolinkMsgCheckbox = new ProlinkMsgCheckbox(msgString, titleString);
                         prolinkMsgCheckbox.chkShwMsg.Visibility = Visibility.Collapsed;
                         prolinkMsgCheckbox.btnOK.Click += new RoutedEventHandler(BtnOK_Click);
                         prolinkMsgCheckbox.ShowDialog();

                    }
                    }    

                    
                    
                }
            }
        }

        void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Copies the device ID read from "700HartDevID" into "NewCoreDetected". The status of
            // the write is not checked.
            uint DevID = ReadValue<uint>("700HartDevID"); 
            Context.Device.Write("NewCoreDetected", DevID);
        }

        /// <summary>
        /// Runs on a worker task after the dashboard loads. It starts subscriptions, may turn off
        /// gas standard-volume calculations, caches the sensor serial number and, for non-HART
        /// devices, keeps the data source's floating-point byte order in step with the device.
        /// </summary>
        private void InitializeOnDashBoardLoaded()
        {
            string[] subscriptionTags = new string[]
            {
                "SensorTypeCode",
                "ChannelAssignment",
                "ChannelVariableAssignment",
                "ChannelOutputRange",
                "EnableGasStdVolCalcs"
            };

            // A tag whose subscription cannot be created is skipped, and the loop continues with
            // the remaining tags.
            foreach (string tag in subscriptionTags)
            {
                IDeviceDataSubscription subscription = GetOrCreateSubscription(tag);
                if (subscription != null)
                {
                    subscription.Execute();
                }
            }    

            // GetCPRevision returns 0.0 when it cannot read a revision, and 0.0 is below 2.6. So a
            // non-8XX device whose revision read fails also has EnableGasStdVolCalcs written to
            // false.
            if (!this.IsFeatureEnabled( "Is8XX" ) && GetCPRevision() < 2.6 )
            {
                this.Write( "EnableGasStdVolCalcs", false );
            }

            //SensorSerialNumber
            try
            {
               // Read at very high priority. A failed read is logged and leaves SensorSerialNumber
               // as it was.
               SensorSerialNumber = ReadValue<uint>("SensorSerialNumber", new OperationContext(IOPriority.UserOperationVeryHigh));
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Exception Captured", ex);
            }

            //Modbus variable order
            if (!this.IsFeatureEnabled( "IsHart" ))
            {
                // Both blocks below follow the same pattern. If the configuration defines the tag,
                // read it once. On a read with code 0 that returns a value, copy it into the data
                // source and subscribe to changes. If the first read fails, no change handler is
                // attached.
                object obj = string.Empty;
                StatusCode Status = StatusCode.Good;

                if (NDDADeviceConfiguration.GetDataItemTag("FloatingPointByteOrderCode") != null)
                {
                    IValueContainer cnt = this.GetOrCreateValueContainer("FloatingPointByteOrderCode");
                    if (cnt != null)
                    {
                        if (Read("FloatingPointByteOrderCode", out obj).Code == 0 && obj != null)
                        {
                            this.DataSource.FloatingPointByteorderSettings.FloatingPointByteorder = Convert.ToInt32(obj);
                            // From now on, changes on the device update the data source setting
                            // through the handler below.
                            cnt.ValueChanged += new ValueChangedDelegate(FloatingPointByteOrderContainer_ValueChanged);
                        }
                    }
                }

                if (NDDADeviceConfiguration.GetDataItemTag("ModbusDoublePrecisionFloatingPointByteOrder") != null)
                {
                    IValueContainer cnt = this.GetOrCreateValueContainer("ModbusDoublePrecisionFloatingPointByteOrder");
                    if (cnt != null)
                    {
                        obj = string.Empty;
                        if (Read("ModbusDoublePrecisionFloatingPointByteOrder", out obj).Code == 0 && obj != null)
                        {
                            this.DataSource.DoubleFloatingPointByteorderSettings.DoubleFloatingPointByteorder = Convert.ToInt32(obj);
                            cnt.ValueChanged += new ValueChangedDelegate(DoubleFloatingPointByteOrderContainer_ValueChanged);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the double-precision byte order in the data source equal to the latest value from
        /// the container. Null arguments or values are ignored.
        /// </summary>
        private void DoubleFloatingPointByteOrderContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if(args !=null && args.Value != null)
            {
                this.DataSource.DoubleFloatingPointByteorderSettings.DoubleFloatingPointByteorder = Convert.ToInt32(args.Value);
            }
        }

        /// <summary>
        /// The single-precision version of the handler above.
        /// </summary>
        private void FloatingPointByteOrderContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                this.DataSource.FloatingPointByteorderSettings.FloatingPointByteorder = Convert.ToInt32(args.Value);
            }
        }

        /// <summary>
        /// Reads the device software revision as a number. The tag and formatter depend on the
        /// protocol and device type code. Any 'x' characters are trimmed before parsing. The method
        /// returns 0.0 when the read fails or the feature is excluded.
        /// </summary>
        public double GetCPRevision()
        {
            double dblRev = 0.0;

            // Frequency-input-only and 97XX devices always report 0.0, without reading anything.
            if (this.IsFeatureEnabled( "FrequencyInputOnly" ) || this.IsFeatureEnabled( "Is97XX" ))
                return dblRev;

            string strRev = string.Empty;
            IValueFormatter vFormatter;
            // HART devices use the two-decimal software revision tag. Non-HART devices go on to
            // choose by type code.
            if (this.IsFeatureEnabled( "IsHart" ))
            {
                strRev = "Model700SoftwareRevision";
                vFormatter = this.GetFormatter("TwoDecimalSoftwareVersionFormatter");
            }
            else
            {
                // Type code 40 reads in two stages. For example, if the first read parses to 3.1,
                // that meets the 3.1 threshold, so the three-decimal version number is read and
                // returned instead. A value of 3.0 is returned as it is.
                if (this.Identity.DeviceTypeCode == 40)
                {
                    strRev = "TransmitterSoftwareRevision";
                    vFormatter = this.GetFormatter("TwoDecimalVersionFormatter");
                    ItemValueResult vResult = new ItemValueResult();
                    DiagnosticInfo diag;
                    Item item = new Item(strRev);
                    if (StatusCode.IsGood(this.Read(new OperationContext(), item, out vResult, out diag)) && vResult != null)
                    {
                        dblRev = Convert.ToDouble(vFormatter.Format(vResult.Value, "").Trim(new char[] { 'x' }));
                    }
                    if (dblRev >= 3.1)
                    {
                        strRev = "TransmitterSoftwareVersionNumber";
                        vFormatter = this.GetFormatter("ThreeDecimalVersionFormatter");
                        ItemValueResult vResult1 = new ItemValueResult();
                        DiagnosticInfo diag1;
                        Item item1 = new Item(strRev);
                        if (StatusCode.IsGood(this.Read(new OperationContext(), item1, out vResult1, out diag1)) && vResult1 != null)
                        {
                            dblRev = Convert.ToDouble(vFormatter.Format(vResult1.Value, "").Trim(new char[] { 'x' }));
                        }
                    }

                    // Returns early so that the shared read at the end of the method does not run
                    // for type 40.
                    return dblRev;
                }
                else if (this.Identity.DeviceTypeCode == 50 ||
                         this.Identity.DeviceTypeCode == 80 ||
                         this.Identity.DeviceTypeCode == 51 ||
                         this.Identity.DeviceTypeCode == 52 ||
                         this.Identity.DeviceTypeCode == 998||
                         this.Identity.DeviceTypeCode == 57 ||
                         this.Identity.DeviceTypeCode == 53 ||
                         this.Identity.DeviceTypeCode == 54 ||
                         this.Identity.DeviceTypeCode == 58 ||
                         this.Identity.DeviceTypeCode == 55 ||
                         this.Identity.DeviceTypeCode == 59 ||
                         this.Identity.DeviceTypeCode == 22 ||
                         (this.Identity.DeviceTypeCode == 61 && this.Identity.VendorCode == 31))
                {
                    // These type codes, and type 61 only together with vendor 31, use the
                    // three-decimal version number. All other non-HART types fall back to the
                    // two-decimal revision.
                    strRev = "TransmitterSoftwareVersionNumber";
                    vFormatter = this.GetFormatter("ThreeDecimalVersionFormatter");
                }
                else
                {
                    strRev = "Model700SoftwareRevision";
                    vFormatter = this.GetFormatter("TwoDecimalSoftwareVersionFormatter");
                }
            }

            // Shared final read for all paths except type 40. When the status is not good, or the
            // result is null, the method returns 0.0.
            ItemValueResult res = new ItemValueResult();
            DiagnosticInfo diag_;
            Item item_ = new Item(strRev);
            StatusCode result = this.Read(new OperationContext(), item_, out res, out diag_);
            if (StatusCode.IsGood(result))
            {
                if (res != null)
                {
                    dblRev = Convert.ToDouble(vFormatter.Format(res.Value, "").Trim(new char[] { 'x' }));
                }
            }

            return dblRev;
        }






        /// <summary>
        /// Builds the context that widgets, launchers and the print report share. The resource
        /// provider comes from the device's child container, while licensing and connection
        /// services come from the application container.
        /// </summary>
        protected void InitializeContext()
        {
            Context = new DeviceContext();
            Context.Device = this;
            Context.ResourceProvider = this._DeviceContainer.Resolve<IResourceProvider>();
            Context.LicenseService = this._ApplicationContainer.Resolve<ILicenseService>();
            Context.ConnectionService = this._ApplicationContainer.Resolve<IConnectionService>();
            Context.UseCaseController = this;
        }

		/// <summary>
		/// The context is created first, so it already exists when base.Initialize runs.
		/// </summary>
		public override void Initialize()
		{
			InitializeContext();
			base.Initialize();
		}

        /// <summary>
        /// For online devices only, launches the process-variable widget from the online startup
        /// set. The newer name is tried first, then the Gen5 name, and nothing happens if neither
        /// is found.
        /// </summary>
        protected void LoadProcessvariableWidget()
        {
            Section section = this.Context.Device.DeviceConfiguration.GetSection("deviceInformationSection");
            if (section != null && !Context.Device.Identity.ConnectionType.Contains("offline"))
            {
                WidgetSetDefinition onlineWidgetSet = section.GetElement("OnlineStartupWidgets") as WidgetSetDefinition;
                LaunchWidgetDefinition launchDefinition = onlineWidgetSet.GetElement("ProcessVariableWidgetNew") as LaunchWidgetDefinition;
                if(launchDefinition == null )
                    launchDefinition = onlineWidgetSet.GetElement("Gen5ProcessVariableWidgetNew") as LaunchWidgetDefinition;

                if( launchDefinition != null )
                {
                    LaunchWidget( launchDefinition.Name, launchDefinition.Target );
                }
            }
        }

        /// <summary>
        /// Launches each child of a widget set whose conditions are met. A null set is logged and
        /// ignored.
        /// </summary>
        protected void LoadWidgetSet(WidgetSetDefinition widgetSetDefinition)
        {

            if (widgetSetDefinition == null)
            {
                log.Debug("DeviceUIController::LoadWidgetSet:: WidgetSetDefinition is NULL");
                return;
            }

            log.Debug("DeviceUIController::LoadWidgetSet:: Begin loading WidgetSetDefinition");

            foreach (IConfigurationElement widgetDefinitionItem in widgetSetDefinition.Children)
            {

               // Every child must be a LaunchWidgetDefinition. The direct cast throws
               // InvalidCastException on any other element type.
               LaunchWidgetDefinition widgetToLoad = (LaunchWidgetDefinition)widgetDefinitionItem;
		                // With an operator logged in, AlertWidget launches only when all four
		                // feature conditions hold. Without an operator logged in, it takes the
		                // ordinary IncludeIf and LicensedIf route below.
		                if (widgetToLoad.Name == "AlertWidget" && Context.Device.IsFeatureEnabled("IsOperatorLoggedIn"))
             {
			    if (Context.Device.IsFeatureEnabled("IsCWDefaultLaunch")
                                && !Context.Device.IsFeatureEnabled("IsOffline")
                                && !Context.Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed")
                                && Context.Device.IsFeatureEnabled("IsEnhancedCoreConnected")
                                )
                    LaunchWidget(widgetToLoad.Name, widgetToLoad.Target);
                }
                else if (string.IsNullOrEmpty(widgetToLoad.IncludeIf) || Context.Device.IsFeatureSetMatch(widgetToLoad.IncludeIf))
                {
                    // An empty IncludeIf or a blank LicensedIf counts as met. A widget launches
                    // only when both conditions are met.
                    if (string.IsNullOrWhiteSpace(widgetToLoad.LicensedIf) || Context.LicenseService.IsValid(widgetToLoad.LicensedIf))
                        LaunchWidget(widgetToLoad.Name, widgetToLoad.Target);
                }
            }

            log.Debug("DeviceUIController::LoadWidgetSet:: End loading WidgetSetDefinition");
        }

        /// <summary>
        /// Loads the startup widgets on the UI thread: the offline set for offline connections, and
        /// otherwise the online set. Online devices that are not simulated then also start the
        /// customer-info use case.
        /// </summary>
        protected void LoadWidgets()
        {
            log.Debug("DeviceUIController::LoadWidgets: Begin Loading Widgets");
            if (this.Context!= null && this.Context.Device != null)
            {
                Section feature = this.Context.Device.DeviceConfiguration.GetSection("deviceInformationSection");

                // Created before the connection type is checked, so _DeviceWidget exists for both
                // offline and online devices.
                _DeviceWidget = new DeviceWidget(Context);
                if (feature != null)
                {
                    // Connection types are matched by substring, so any type containing "offline"
                    // loads only the offline set and returns here.
                    if (this.Context.Device.Identity.ConnectionType.Contains("offline"))
                    {
                        WidgetSetDefinition offlineWidgetSet = feature.GetElement("OfflineStartupWidgets") as WidgetSetDefinition;
                        this.LoadWidgetSet(offlineWidgetSet);
                        return;
                    }

                    log.Debug("DeviceUIController::LoadWidgets: Loading Online Widgets");

                    WidgetSetDefinition onlineWidgetSet = feature.GetElement("OnlineStartupWidgets") as WidgetSetDefinition;
                    this.LoadWidgetSet(onlineWidgetSet);

                        if (!Context.Device.Identity.ConnectionType.Contains("simulation"))
                        {
                            // LaunchUseCase maps this name to
                            // LaunchLauncher("SyncMeterVerification").
                            this.LaunchUseCase("MVCustomerInfoUseCaseLauncher");
                        }
                  
                }
            }
        }

        /// <summary>
        /// Looks up launcherName in the configuration's "typeSection", loads the launcher type
        /// named by the element, and starts it wired to this device. A missing section or element
        /// returns quietly.
        /// </summary>
        public void LaunchLauncher(string launcherName)
        {
            Section _section = (Section)this.DeviceConfiguration.GetSection("typeSection");
            if (_section == null)
                return;

            if (_section.ContainsElement(launcherName))
            {
                ElementDefinition element = _section.GetElement(launcherName) as ElementDefinition;
                if (element != null)
                {
                    // The type is loaded from the element's Type string, so any type named in the
                    // configuration can be created here.
                    Type useCaseLauncherType = ProLink.Core.Util.TypeLoader.LoadType(element.Type);

                    // A new container is built on every call. The launcher resolved from it is
                    // given the context, the dashboard, the device container and this controller
                    // before Launch is called with the same name.
                    CompactContainer container = new CompactContainer();
                    container.AddComponent("Launcher", typeof(IDeviceUseCaseLauncher), useCaseLauncherType);
                    IDeviceUseCaseLauncher launcher = container.Resolve<IDeviceUseCaseLauncher>();
                    launcher.Context = this.Context;
                    launcher.MainView = DeviceDashboard;
                    launcher.Container = _DeviceContainer;
                    launcher.UseCaseController = this;
                    launcher.Launch(launcherName);
                }
            }
        }

        /// <summary>
        /// Maps a use-case name to its action. The gauge names only switch the display type and
        /// return false. A declined confirmation also returns false. Apart from those cases, the
        /// result comes from LaunchWidget or is true.
        /// </summary>
        public bool LaunchUseCase(string useCaseName)
        {
            if (useCaseName == "AnalogGaugeOperation")
            {
                this.Settings.DisplayType = "Analog";
                return false;
            }
            if (useCaseName == "DigitalGaugeOperation")
            {
                this.Settings.DisplayType = "Digital";
                return false;
            }
            // These checks are separate ifs, not else-ifs, so a name that matches here still
            // reaches the final RestoreFiltersWidget check and is then passed to LaunchWidget as
            // well.
            if (useCaseName == "Print")
            {
                Print();
            }
            if (useCaseName == "RestoreFactoryConfigration")
            {
                RestoreFactoryConfiguration();
            }
            if (useCaseName == "RF_RestoreFactoryConfiguration")
            {
                RF_RestoreFactoryConfiguration();
            }
            if (useCaseName == "MVCustomerInfoUseCaseLauncher")
            {
                LaunchLauncher("SyncMeterVerification");
            }

            // Meter verification may first need a reference run. If the user agrees, that run is
            // done and the use case calls itself again, which re-evaluates these conditions with
            // fresh device values.
            if (useCaseName == "MeterVerificationLauncher")
            {

                // The first-run condition holds in two cases. One is an FRP device other than type
                // 75 with both meter factors exactly 1. The other is type 75 with either stiffness
                // value 0 on a device that is neither HART nor simulated. Type 75 can only match
                // through the second case.
                if( ( ( Context.Device.IsFRPDevice || Context.Device.IsFRPLegacyDevice ) &&
                      (this.Context.Device.Identity.DeviceTypeCode != 75 && this.Context.Device.ReadValue<Single>("SMVLPOMeterFactor") == 1 && this.Context.Device.ReadValue<Single>("SMVRPOMeterFactor") == 1) ) ||
                    ( this.Context.Device.Identity.DeviceTypeCode == 75 && (this.Context.Device.ReadValue<int>("DB_FRF_LPO_WATER_STIFF") == 0 || this.Context.Device.ReadValue<int>("DB_FRF_RPO_WATER_STIFF") == 0) &&
                      (!Context.Device.IsFeatureEnabled("IsHart") && !Context.Device.IsFeatureEnabled("IsSimulation")) ))
                {
                    if (ProlinkMessageBox.Show(Context.ResourceProvider.GetString("FirstLaunchFRPPopup"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
                    {
                        this.Context.Device.SetFRPWinLaunch = false;
                        LaunchLauncher("FRPLauncher");
                        // Repeats only if the reference run reports success and
                        // WithoutSMVButtonClick is not set. The flag is cleared afterwards, so it
                        // affects only this one pass.
                        if( this.Context.Device.IsFeatureEnabled( "IsFRPSuccess" ) && !this.Context.Device.WithoutSMVButtonClick )
                            this.Context.UseCaseController.LaunchUseCase( "MeterVerificationLauncher" );

                        this.Context.Device.WithoutSMVButtonClick = false;
                    }
                    else
                    {
                        // A declined prompt returns false here, before the final LaunchWidget
                        // fallback is reached.
                        return false;
                    }
                }
                else
                {
                    // For FRP devices other than type 75, SetFRPWinLaunch is set before launching.
                    // Type 75 leaves the flag unchanged.
                    if (Context.Device.IsFRPDevice || Context.Device.IsFRPLegacyDevice)
                    {
                        if (this.Context.Device.Identity.DeviceTypeCode != 75)
                        {
                            Context.Device.SetFRPWinLaunch = true;
                        }
                    }
                    // The launch goes out as an event with action "Launcher". LaunchUseCaseEvent
                    // then calls LaunchLauncher on the UI thread for the matching device.
                    LaunchUseCaseEvent launchEvent = _eventAggregator.GetEvent<LaunchUseCaseEvent>();
                    if (launchEvent != null)
                    {
                        launchEvent.Publish(new UseCaseInfo(useCaseName, Context.Device, "Launcher"));
                    }

                }
            }

            if (useCaseName == "RFMVReportLauncher")
            {
                // Uses the _DeviceWidget that LoadWidgets created.
                _DeviceWidget.ExecuteOperation("PreviewPreviousReport");
            }
            if (useCaseName == "FRPLauncher")
            {
                // Asks for confirmation before a reference reset when both meter factors differ
                // from 1, or when type 75 has a non-zero stiffness value. The test is not the
                // reverse of the one above. For example, factors of 1 and 0.98 fail both tests, so
                // the launch goes through the direct path without a prompt.
                if (((Context.Device.IsFRPDevice || Context.Device.IsFRPLegacyDevice) &&
                    (this.Context.Device.Identity.DeviceTypeCode != 75 && this.Context.Device.ReadValue<Single>("SMVLPOMeterFactor") != 1 && this.Context.Device.ReadValue<Single>("SMVRPOMeterFactor") != 1)) ||
                    (this.Context.Device.Identity.DeviceTypeCode == 75 && (this.Context.Device.ReadValue<int>("DB_FRF_LPO_WATER_STIFF") != 0 || this.Context.Device.ReadValue<int>("DB_FRF_RPO_WATER_STIFF") != 0))
                    )
                {
                    if (ProlinkMessageBox.Show(ResourceProvider.GetString("IDS_FCFV_CFG_RESET_REFERENCE"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
                    {
                        LaunchLauncher("FRPLauncher");
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (Context.Device.IsFRPDevice || Context.Device.IsFRPLegacyDevice)
                    {
                        Context.Device.SetFRPWinLaunch = true;
                    }
                    // When no confirmation is needed, the launcher starts at once. SetFRPWinLaunch
                    // is set only for FRP devices.
                    LaunchLauncher("FRPLauncher");
                }
            }
            if (useCaseName == "PreviousTestResultLauncher")
            {
                LaunchLauncher("PreviousTestResultLauncher");
            }
            if (useCaseName == "MVLiteLauncher")
            {
                // Same first-run test as meter verification, except that simulated devices are not
                // excluded. After a successful reference run, the lite launcher is started
                // directly rather than through a recursive call.
                if (((Context.Device.IsFRPDevice || Context.Device.IsFRPLegacyDevice) &&
                    (this.Context.Device.Identity.DeviceTypeCode != 75 && this.Context.Device.ReadValue<Single>("SMVLPOMeterFactor") == 1 && this.Context.Device.ReadValue<Single>("SMVRPOMeterFactor") == 1)) ||
                    (this.Context.Device.Identity.DeviceTypeCode == 75 && (this.Context.Device.ReadValue<int>("DB_FRF_LPO_WATER_STIFF") == 0 || this.Context.Device.ReadValue<int>("DB_FRF_RPO_WATER_STIFF") == 0) && !Context.Device.IsFeatureEnabled("IsHart"))
                    )
                {
                    if (ProlinkMessageBox.Show(Context.ResourceProvider.GetString("FirstLaunchFRPPopup"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
                    {
                        Context.Device.SetFRPWinLaunch = false;
                        LaunchLauncher("FRPLauncher");
                        if (Context.Device.IsFeatureEnabled("IsFRPSuccess") && !Context.Device.WithoutSMVButtonClick)
                            LaunchLauncher("MVLiteLauncher");

                        Context.Device.WithoutSMVButtonClick = false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    LaunchLauncher("MVLiteLauncher");
                }
            }

            // Same pattern as MVLiteLauncher, but for the basic launcher.
            if (useCaseName == "MVBasicLauncher")
            {
                if (((Context.Device.IsFRPDevice || Context.Device.IsFRPLegacyDevice) &&
                    (this.Context.Device.Identity.DeviceTypeCode != 75 && this.Context.Device.ReadValue<Single>("SMVLPOMeterFactor") == 1 && this.Context.Device.ReadValue<Single>("SMVRPOMeterFactor") == 1)) ||
                    (this.Context.Device.Identity.DeviceTypeCode == 75 && (this.Context.Device.ReadValue<int>("DB_FRF_LPO_WATER_STIFF") == 0 || this.Context.Device.ReadValue<int>("DB_FRF_RPO_WATER_STIFF") == 0) && !Context.Device.IsFeatureEnabled("IsHart"))
                    )
                {
                    if( ProlinkMessageBox.Show(Context.ResourceProvider.GetString("FirstLaunchFRPPopup"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes )
                    {
                        Context.Device.SetFRPWinLaunch = false;
                        LaunchLauncher( "FRPLauncher" );
                        if( Context.Device.IsFeatureEnabled( "IsFRPSuccess" ) && !Context.Device.WithoutSMVButtonClick )
                            LaunchLauncher( "MVBasicLauncher" );

                        Context.Device.WithoutSMVButtonClick = false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    LaunchLauncher("MVBasicLauncher");
                }
            }
            if(useCaseName == "MVReportLauncher")
            {
                LaunchLauncher("MVReportLauncher");
            }
            // Writes 2 to DigitalFilterStatus only after the user presses OK, then reports success
            // or failure from the write status.
            if (useCaseName == "RestoreFiltersWidget")
            {
                if (ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreDefaultFillterWarning"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == MessageBoxResults.OK)
                {
                    if (StatusCode.IsGood(this.Context.Device.Write("DigitalFilterStatus", 2)))
                        ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreDefaultFillterSuccessMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);

                    else
                        ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreDefaultFillterFailedMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);

                }
            }
            else
            {
                 // Every other name ends up here, including those handled above. The result of
                 // LaunchWidget is returned, and it is also true when no widget definition matches
                 // the name.
                 return LaunchWidget(useCaseName);
            }

            return true;
        }

        /// <summary>
        /// Variant used for alerts. It passes a target to LaunchWidget, skips all FRP checks, and
        /// sends meter verification straight out as a launcher event. It returns true except for
        /// the two gauge names.
        /// </summary>
        public bool LaunchUseCaseforAlert(string useCaseName, string target)
        {
            if (useCaseName == "AnalogGaugeOperation")
            {
                this.Settings.DisplayType = "Analog";
                return false;
            }
            if (useCaseName == "DigitalGaugeOperation")
            {
                this.Settings.DisplayType = "Digital";
                return false;
            }
            if (useCaseName == "Print")
            {
                Print();
            }
            if (useCaseName == "RestoreFactoryConfigration")
            {
                RestoreFactoryConfiguration();
            }
            if (useCaseName == "RF_RestoreFactoryConfiguration")
            {
                RF_RestoreFactoryConfiguration();
            }

            if (useCaseName == "MeterVerificationLauncher")
            {
                LaunchUseCaseEvent launchEvent = _eventAggregator.GetEvent<LaunchUseCaseEvent>();
                if (launchEvent != null)
                {
                    launchEvent.Publish(new UseCaseInfo(useCaseName, Context.Device, "Launcher"));
                }

            }
            if (useCaseName == "RestoreFiltersWidget")
            {
                if (ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreDefaultFillterWarning"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == MessageBoxResults.OK)
                {
                    if (StatusCode.IsGood(this.Context.Device.Write("DigitalFilterStatus", 2)))
                        ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreDefaultFillterSuccessMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);

                    else
                        ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreDefaultFillterFailedMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);

                }
            }
            else
            {
                // A blank target falls back to the widget definition's default target.
                LaunchWidget(useCaseName, target);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Restores factory settings only when the device reports valid factory data and the user
        /// presses OK. Write exceptions are logged, and no failure message is shown for them.
        /// </summary>
        public void RestoreFactoryConfiguration()
        {
            if (this.Context.Device.ReadValue<bool>("5_FactoryConfigurationDataInvalid") == false)
            {
                if (ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreFactoryWarningMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == MessageBoxResults.OK)
                {
                    try
                    {
                        StatusCode status = StatusCode.Bad;
                        // The restore is triggered by writing the boolean true.
                        if (StatusCode.IsGood(this.Context.Device.Write("RestoreFactoryConfiguration", true)))
                        {
                            ProlinkMessageBox.Show(ResourceProvider.GetString("RestoredSettingsMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreFactoryWriteFailedMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error<Exception>("Exception Captured", ex);
                    }

                }
            }
            else
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("InvalidFactoryDataMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// RF variant. It skips the factory-data validity check and triggers the restore by writing
        /// the integer 0.
        /// </summary>
        public void RF_RestoreFactoryConfiguration()
        {
                if (ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreFactoryWarningMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == MessageBoxResults.OK)
                {
                    try
                    {
                        StatusCode status = StatusCode.Bad;
                        if (StatusCode.IsGood(this.Context.Device.Write("RestoreFactoryConfiguration", 0)))
                        {
                            ProlinkMessageBox.Show(ResourceProvider.GetString("RestoredSettingsMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreFactoryWriteFailedMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error<Exception>("Exception Captured", ex);
                    }

                }
        }

		/// <summary>
		/// Opens a configured widget on its default dashboard target. The trim wizards and the
		/// proving wizard ask for confirmation first, and answering No returns false. An unknown
		/// name opens nothing and still returns true.
		/// </summary>
		public bool LaunchWidget(string widgetName)
		{
			WidgetDefinition widget = this.DeviceConfiguration.GetWidgetDefinition(widgetName);
			if (widget != null)
			{
                if( widget.Name == "mATrim1Wizard" || widget.Name == "mATrim2Wizard" || widget.Name == "mATrim3Wizard" || widget.Name== "2200SmATrim1Wizard"
                    || widget.Name == "Task5mATrim1Wizard" || widget.Name == "Task5mATrim2Wizard" || widget.Name == "Task5mATrim3Wizard" )
                {
                    if (ProlinkMessageBox.Show(ResourceProvider.GetString("PropertyGridMessageBox"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.No)
                    {
                        return false;
                    }
                }
		        if (widget.Name == "ProvingWizard")
		        {
                    if (ProlinkMessageBox.Show(ResourceProvider.GetString("ProvingWizardWarningMsg"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information) == MessageBoxResults.No)
                    {
                        return false;
                    }
                }
                
				// The widget is loaded into the DeviceDashboard that InitializeUI set, so this
				// needs the dashboard to exist.
				DeviceDashboard.LoadWidget(widget.Target, widgetName, widget);
                log.Debug("DeviceUIController::LaunchWidget:: Widget Launched!!");
			}

            return true;
		}

		/// <summary>
		/// Like the single-argument overload, but with a caller-chosen target, no confirmations and
		/// no result. A null or whitespace target uses the definition's own target.
		/// </summary>
		public void LaunchWidget(string widgetName, string target)
		{
			WidgetDefinition widget = this.DeviceConfiguration.GetWidgetDefinition(widgetName);
			if (widget != null)
			{
				if (String.IsNullOrWhiteSpace(target))
				{
					target = widget.Target;
				}
				DeviceDashboard.LoadWidget(target, widgetName, widget);
			}
		}

        /// <summary>
        /// Runs a menu item's Action as a use case. A null definition is ignored, and the bool
        /// result is discarded.
        /// </summary>
        public void LaunchUseCase(MenuItemDefinition menuDefinition)
        {
            if (menuDefinition != null)
            {
                this.LaunchUseCase(menuDefinition.Action);
            }
        }

        /// <summary>
        /// Returns false only when some widget is dirty and the user cancels the warning. A loop or
        /// dialog exception is logged and then treated as safe to close.
        /// </summary>
        public bool PrepareToClose()
        {
            var _isAnyDirty = false;
            try
            {
                foreach (IDeviceWidget widget in Context.WidgetCollection)
                {
                    if (widget.IsDirty)
                    {
                        _isAnyDirty = true;
                        break;
                    }
                }
                if (_isAnyDirty)
                {
                    MessageBoxResults r = ProlinkMessageBox.Show(Context.ResourceProvider.GetString("DisconnectDeviceUnsavedWarning"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning);
                    // The box offers OK and Cancel, so in practice Cancel is the answer that stops
                    // the close.
                    if (r == MessageBoxResults.No || r == MessageBoxResults.Cancel)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Exception Captured", ex);
            }
            return true;
        }

        /// <summary>
        /// Removes every character that is not an ASCII letter, digit or space, and any 's' that
        /// directly follows an apostrophe or double quote in the input. For example, "O'Brien's #1"
        /// becomes "OBrien 1".
        /// </summary>
        public string RemoveSpecialCharacters(string input)
        {
         // The lookbehind tests the original input, so the 's' in "'s" is removed even though the
         // apostrophe before it is also removed.
         Regex r = new Regex("(?:[^a-z0-9 ]|(?<=['\"])s)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
            return r.Replace(input, String.Empty);
        }

        /// <summary>
        /// The devices the connection service holds (all connected devices).
        /// </summary>
        public DeviceCollection GetDevices()
        {
            return Context.ConnectionService.GetDevices();
        }

        /// <summary>
        /// Takes this device's dashboard out of the "DeviceRegion" and shuts the device down (its
        /// value containers and features are closed).
        /// </summary>
        public void Close()
        {
            if (_regionManager != null && DeviceDashboard != null)
            {
                IRegion deviceRegion = _regionManager.Regions["DeviceRegion"];
                if (deviceRegion != null)
                    deviceRegion.Remove(DeviceDashboard);
            }
            ShutDown();
        }

        /// <summary>
        /// The last report started. It is kept so that Print can tell whether its worker is still
        /// busy.
        /// </summary>
        private DeviceReportPrint printReport;
        public void Print()
        {
            // Ignores a new print request while the previous report's worker is still running.
            // Otherwise a new report is created for the current context and processed.
            if ((printReport != null && printReport._WorkerThread != null) && printReport._WorkerThread.IsBusy)
                return;

            printReport = new DeviceReportPrint();
            printReport.Context = this.Context;
            printReport.Process();
        }

        /// <summary>
        /// Collects close warnings for the main window. Each widget adds the status text that
        /// IsItSafeToClose gives, if any. One summary line naming this device is added when any
        /// widget is dirty.
        /// </summary>
        public void PrepareToMainWindowClose(ref ObservableCollection<string> statusCollection)
        {
            int dirtyWidgets = 0;
            // The widget collection is cast directly to List<IWidget>, so any other collection
            // type throws InvalidCastException.
            foreach (IWidget widget1 in (List<IWidget>)Context.Widgets)
            {
                string status1 = string.Empty;
                widget1.IsItSafeToClose(ref status1);
                if (!string.IsNullOrWhiteSpace(status1))
                {
                    statusCollection.Add(status1);
                }
                if (widget1.IsDirty)
                {
                    dirtyWidgets++;
                }
            }
        
            // However many widgets are dirty, only one unsaved-data line is added for the device.
            if (dirtyWidgets > 0)
            {
                string dirtyDevice = GetDeviceDisplyNameAsLikeTabControl()+ " , " + Context.ResourceProvider.GetString("ConfigurationDataUnsaved");
                statusCollection.Add(dirtyDevice);
            }
        }
        /// <summary>
        /// Builds the label shown for this device: the trimmed tag, the endpoint in brackets and
        /// the localized device name. For example, the result looks like "Tag [ip:port] - Name" for
        /// network devices and "Tag [address] - Name" for others.
        /// </summary>
        protected string GetDeviceDisplyNameAsLikeTabControl()
        {
            string name = this.Context.Device.Identity.DeviceTag.Trim();
            // The IP and port form is used only when the identity has both keys. Otherwise the
            // identity's Address is shown.
            if (Context.Device.Identity.ContainsKey("IPADDRESS") && Context.Device.Identity.ContainsKey("PORT"))
            {
                name = name + " [" + Context.Device.Identity["IPADDRESS"].ToString() + ":" + Context.Device.Identity["PORT"].ToString() + "] - " + Context.ResourceProvider.GetString(this.Context.Device.DeviceName);
            }
            else
            {
                name = name + " [" + Context.Device.Identity.Address.ToString() + "] - " + Context.ResourceProvider.GetString(Context.Device.DeviceName);
            }
            return name;
        }
    }
}
