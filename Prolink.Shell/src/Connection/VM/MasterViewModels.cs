/*
 * Acts as the view model for the app's master shell, keeping one side-menu tab for each connected
 * device and switching between a connection page and the device tabs. Construction registers
 * shared services in the container and subscribes, on the UI thread, to device connected,
 * activated and disconnected events, which add, select and remove menu items. On the connection
 * page, a physical and a simulation connection view model are both created, and their progress,
 * status and in-progress changes are copied into this model's own properties. The devices field
 * follows the most recently connected device still open, and the settings, file explorer and
 * dialog handlers act on it. A language change reapplies the localized labels and the shared
 * message box button titles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PLog;
using Prolink.Shell.Connection.Enumerations;
using Prolink.Shell.Connection.Model;
using Prolink.Shell.Connection.Pages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Unity;
using ProLink.Controls;
using Prism.Ioc;
using Prolink.Shell.Helpers;
using Xamarin.Forms;
using Prolink.Shell.Connection.Interface;
using ProLink.Core.Client;
using Prolink.Shell.Utils;
using Prolink.Shell.Connection.Events;
using Prolink.Shell.Connection.Helpers;
using System.Windows.Input;
using ProLink.Core;
using ProLink.Infrastructure;
using ProLink.Infrastructure.Events;
using ProLink.Core.Client.Connection;
using ProLink.Core.Common;
using ProLink.Controls.GALRAVIO.Device;
using ProLink.DataEntityLibrary;
using ProLink.StringProvider;

namespace Prolink.Shell.Connection.VM
{
    public class MasterViewModels : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// Logger named after this class; the error handlers below write to it.
        /// </summary>
        private PLog.ILog log = PLog.LogManager.GetLogger("MasterViewModels");
        protected IConnectionService _ConnectionService;
        private ISearchService searchService;
        /// <summary>
        /// Device that the settings and file explorer paths act on: it is set on connect, moved to
        /// the last remaining tab on disconnect, and is null once no tab has a device.
        /// </summary>
        public ClientNDDADevice devices;
        public MasterViewModels MasterViewModel;
        private DeviceConnectionModel _SelectedVM;
        private ImagePaths _ImagePaths;
        private DeviceConnectionViewModel _DeviceConnectionVM;
        private SimulationViewModel _SimulationVM;
        /// <summary>
        /// Starts true so the new-connection option is shown until three device tabs are open.
        /// </summary>
        bool _ShowNewConnection = true;
        #endregion


        #region public Properties

        /// <summary>
        /// Connection model that the Connect and Cancel commands forward to; IsSimulationVisible
        /// sets it to either the physical or the simulation model.
        /// </summary>
        public DeviceConnectionModel SelectedVM
        {
            get { return _SelectedVM; }
            set { _SelectedVM = value; RaisePropertyChanged("SelectedVM"); }
        }

        public ImagePaths ImagePaths
        {
            get
            {
                if (_ImagePaths == null)
                    _ImagePaths = new ImagePaths();
                return _ImagePaths;
            }
        }

        public bool ShowNewConnection
        {
            get { return _ShowNewConnection; }
            set { _ShowNewConnection = value; RaisePropertyChanged("ShowNewConnection"); }
        }

        /// <summary>
        /// Null is ignored. The old model's handler is removed before the new one is attached, so a
        /// replaced model stops pushing progress and status into this view model.
        /// </summary>
        public DeviceConnectionViewModel DeviceConnectionVM
        {
            get { return _DeviceConnectionVM; }
            set
            {
                if (value != null)
                {
                    if (_DeviceConnectionVM != null)
                    {
                        _DeviceConnectionVM.PropertyChanged -= DeviceConnectionPropertyChanged;
                    }

                    _DeviceConnectionVM = value;
                    _DeviceConnectionVM.PropertyChanged += DeviceConnectionPropertyChanged;
                    RaisePropertyChanged("DeviceConnectionVM");
                }
            }
        }

        /// <summary>
        /// Same swap rule as DeviceConnectionVM, using the same handler, so both models feed
        /// Progress, Status and IsConnecting.
        /// </summary>
        public SimulationViewModel SimulationVM
        {
            get { return _SimulationVM; }
            set
            {
                if (value != null)
                {
                    if (_SimulationVM != null)
                    {
                        _SimulationVM.PropertyChanged -= DeviceConnectionPropertyChanged;
                    }

                    _SimulationVM = value;
                    _SimulationVM.PropertyChanged += DeviceConnectionPropertyChanged;
                    RaisePropertyChanged("SimulationVM");
                }
            }
        }

        private bool _IsConnecting;
        public bool IsConnecting
        {
            get { return _IsConnecting; }
            set { _IsConnecting = value; RaisePropertyChanged("IsConnecting"); }
        }

        private bool _IsDeviceConnected;
        public bool IsDeviceConnected
        {
            get { return _IsDeviceConnected; }
            set { _IsDeviceConnected = value; RaisePropertyChanged("IsDeviceConnected"); }
        }

        private double _Progress;
        public double Progress
        {
            get { return _Progress; }
            set { _Progress = value; RaisePropertyChanged("Progress"); }
        }

        private string _Status;
        public string Status
        {
            get { return _Status; }
            set { _Status = value; RaisePropertyChanged("Status"); }
        }

        private bool _IsSimulationVisible;
        public bool IsSimulationVisible
        {
            get { return _IsSimulationVisible; }
            set
            {
                _IsSimulationVisible = value;
                RaisePropertyChanged("IsSimulationVisible");
                // Casting one branch to the base DeviceConnectionModel gives the conditional
                // operator a common type. ConnectionType is kept in step because
                // SimulationPhysicalClicked compares against it.
                SelectedVM = _IsSimulationVisible ? SimulationVM : (DeviceConnectionModel) DeviceConnectionVM;
                ConnectionType = _IsSimulationVisible ? ConnectionType.Simulation : ConnectionType.Physical;
            }
        }

        private bool _NavigateToConnectionPage;
        /// <summary>
        /// Only a change to true builds fresh physical and simulation models and resets to
        /// physical. A change to false only records the value. Change notification is raised even
        /// when the value did not change.
        /// </summary>
        public bool NavigateToConnectionPage
        {
            get { return _NavigateToConnectionPage; }
            set
            {
                if (_NavigateToConnectionPage != value)
                {
                    _NavigateToConnectionPage = value;
                    if (value)
                    {
                        DeviceConnectionVM = new DeviceConnectionViewModel(this, this.Container);
                        SimulationVM = new SimulationViewModel(this.Container);
                        // Set after both models exist so that SelectedVM and ConnectionType point
                        // at the new physical model; the setter runs even when the value is
                        // already false.
                        IsSimulationVisible = false;
                    }
                }
                RaisePropertyChanged("NavigateToConnectionPage");
            }
        }
     

        private bool _AllowSettingBtnClick = true;
        public bool AllowSettingBtnClick
        {
            get { return _AllowSettingBtnClick; }
            set { _AllowSettingBtnClick = value; RaisePropertyChanged("AllowSettingBtnClick"); }
        }

        private bool _IsConnectButtonEnabled = true;
        public bool IsConnectButtonEnabled
        {
            get { return _IsConnectButtonEnabled; }
            set
            {
                _IsConnectButtonEnabled = value;
                RaisePropertyChanged(nameof(IsConnectButtonEnabled));
            }
        }     

        #endregion
        #region Side Menu Properties

        /// <summary>
        /// One item per connected device tab, plus any items added by AddNewConnection; created on
        /// first read.
        /// </summary>
        private ObservableCollection<SideMenuItems> _SideMenuItems;
        public ObservableCollection<SideMenuItems> SideMenuItems
        {
            get
            {
                if (_SideMenuItems == null)
                    _SideMenuItems = new ObservableCollection<SideMenuItems>();
                return _SideMenuItems;
            }
            set { _SideMenuItems = value; RaisePropertyChanged("SideMenuItems"); }
        }

        private SideMenuItems _SelectedMenuItem;
        /// <summary>
        /// Null assignments are ignored, so the selection can never be cleared. The previous
        /// dashboard tab is deactivated before the new one is activated, so selecting the same item
        /// again deactivates it and then reactivates it.
        /// </summary>
        public SideMenuItems SelectedMenuItem
        {
            get
            {
                return _SelectedMenuItem;
            }
            set
            {
                if (value != null)
                {
                    //1. Deselect the current tab's tree
                    if (this.SelectedMenuItem != null)
                    {
                        var device = this.SelectedMenuItem.Device;

                        if (this.SelectedMenuItem.WorkArea is DeviceDashboardView && device != null)
                        {
                            device.DeviceTabActiveStateUpdate(false);
                        }

                        this.SelectedMenuItem.IsSelected = false;
                    }

                    var selectedDevice = value.Device;

                    //2. Highlight and load the newly selected tab's tree
                    if (value.WorkArea is DeviceDashboardView && selectedDevice != null)
                    {
                        selectedDevice.DeviceTabActiveStateUpdate(true);
                    }

                    value.IsSelected = true;

                    // On Android only, the newly selected item's menu height is set to a fixed
                    // value on every selection.
                    if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                    {
                        value.MenuHeight = 237;
                    }

                    _SelectedMenuItem = value;
                    RaisePropertyChanged("SelectedMenuItem");

                }
            }
        }

        public IProLinkContainer Container { get; set; }

        public IResourceProvider ResourceProvider { get; private set; }


        private readonly INavigationService navigationService;

        #endregion


        #region Consturctor
        /// <summary>
        /// Wraps the Unity container in a ProLinkContainer and starts in physical mode before
        /// Inititilize registers services and subscribes to device events.
        /// </summary>
        public MasterViewModels(IUnityContainer unityContainer, INavigationService navigationService)
        {
            this.navigationService = navigationService;
            Container = new ProLinkContainer(unityContainer);
            ConnectionType = ConnectionType.Physical;
            Inititilize();
        }
        #endregion

        #region Public Event

        /// <summary>
        /// Order matters: the device leaves the search service and the menu first. Then either the
        /// connection page opens because no tab is left, or the last remaining tab is selected. The
        /// device is disposed only after the menu and the devices field no longer refer to it.
        /// Exceptions are logged and rethrown.
        /// </summary>
        public virtual void OnDeviceDisconnected(ClientNDDADevice device)
        {
            try
            {
                IsDeviceConnected = false;
                searchService.RemoveDevice(device);
                SideMenuItems menuItem = SideMenuItems.FirstOrDefault(arg => arg.Device == device);
                if (menuItem != null)
                {
                    SideMenuItems.Remove(menuItem);
                }
                if (SideMenuItems.Count == 0)
                {
                    // With no tabs left, this switches to the connection page; a change from false
                    // to true also builds new connection models.
                    NavigateToConnectionPage = true;
                }
                else
                {
                    SelectedMenuItem = SideMenuItems.Last();
                    // A removal leaves fewer than three tabs, so the new-connection option can be
                    // offered again.
                    ShowNewConnection = true;
                }
                // The devices field moves to the most recently connected device still open.
                devices = SideMenuItems.LastOrDefault()?.Device;
                device?.Dispose();
                DependencyService.Get<ProLink.Infrastructure.IDisplyAlert>(DependencyFetchTarget.GlobalInstance).HideLoading(true);
            }
            catch (Exception ex)
            {
                log.Error("Exception occured {0}", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Runs on the UI thread through the event subscription. It loads the device's widgets,
        /// adds and selects a dashboard tab for it, leaves the connection page, clears the
        /// connecting flags and makes this device the one the commands act on.
        /// </summary>
        public virtual void OnDeviceConnected(ClientNDDADevice device)
        {
            searchService.AddDevice(device);
            // Both casts below assume the device is an GALRAVIODevice. Any other type gives a null and
            // throws a NullReferenceException.
            var uuid = device.DataSource.Identity.UID.ToString();
            (device as GALRAVIODevice).LoadWidgets();
            SideMenuItems sideMenu = new SideMenuItems(ResourceProvider.GetString("DeviceTools"), this, (device as GALRAVIODevice).DeviceDashboard as Page);
            SideMenuItems.Add(sideMenu);
            this.SelectedMenuItem = sideMenu;
            this.SelectedMenuItem.Device = device as GALRAVIODevice;
            // Raised again after Device is assigned, so bindings on SelectedMenuItem see the new
            // item with its device set.
            RaisePropertyChanged("SelectedMenuItem");
            // Switching to false leaves the connection models as they are; only a switch to true
            // rebuilds them.
            NavigateToConnectionPage = false;
            IsConnecting = false;
            DeviceConnectionVM.IsWifiConnecting = false;
            devices = device;
            IsDeviceConnected = true;

            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone && IsDeviceConnected)
            {
                sideMenu.InitializeTree();
            }
            // Example: when a third device connects, Count reaches 3 and the new-connection option
            // is hidden; a later disconnect shows it again.
            if (SideMenuItems.Count >= 3)
            {
                ShowNewConnection = false;
            }

            // Each connection registers a new file explorer helper whose handlers use the devices
            // field, which always holds the most recently connected device still open.
            FileExplorerNavigation fileExplorer = new FileExplorerNavigation();
            fileExplorer.Navigate += FileExplorerNavigation_Navigate;
            fileExplorer.ShowDialog += FileExplorerNavigation_ShowDialog;
            Container?.RegisterInstanceWithLifetimeManager(fileExplorer);
        }

        #endregion

        #region Protected Method
        /// <summary>
        /// Attached to ResourceProvider.LanguageChanged in Inititilize; it refreshes the bound
        /// labels and the shared message box button titles in the new culture.
        /// </summary>
        public virtual void ResourceProvider_LanguageChanged(string culture)
        {
            this.ApplayLabels();
            this.ApplyProLinkMessageBoxButtonTitle();
        }

        #endregion

        #region Public Method
        /// <summary>
        /// Appends an item with an empty page and does not select it.
        /// </summary>
        public void AddNewConnection()
        {
            SideMenuItems connectDevice = new SideMenuItems("Connet Device", this, new ContentPage ());
            SideMenuItems.Add(connectDevice);
        }
        #endregion

        #region Master Pages Properties
        /// <summary>
        /// Phone idiom resolves MasterPagePhone; every other idiom resolves MasterPage.
        /// </summary>
        public MasterPageBase GetMasterPage()
        {
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                return Container.Resolve<MasterPagePhone>();
            }
            else
            {
                return Container.Resolve<MasterPage>();
            }
        }
        #endregion

        /// <summary>
        /// Selects the first dashboard tab whose context device has the same DeviceID as the
        /// event's device. Items whose work area is not a dashboard are skipped, and a null device
        /// selects nothing. Exceptions are logged and not rethrown.
        /// </summary>
        public void OnDeviceActivated(ClientNDDADevice device)
        {
            try
            {
                foreach (SideMenuItems menuItem in SideMenuItems)
                {
                    var deviceView = menuItem.WorkArea as DeviceDashboardView;
                    if (deviceView != null && device != null && deviceView.Context.Device.DeviceID == device.DeviceID)
                    {
                        this.SelectedMenuItem = menuItem;
                        NavigateToConnectionPage = false;
                        IsConnecting = false;
                        DeviceConnectionVM.IsWifiConnecting = false;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        #region Commands

        #region Property

        /// <summary>
        /// Mirrors IsSimulationVisible. It is a plain auto-property, so bindings are not notified
        /// when it changes.
        /// </summary>
        public ConnectionType ConnectionType { get; set; }

        private bool _IsSideMenuPresented = true;
        public bool IsSideMenuPresented
        {
            get { return _IsSideMenuPresented; }
            // Reopening the side menu rebuilds the selected item's tree.
            set { _IsSideMenuPresented = value; RaisePropertyChanged("IsSideMenuPresented"); if (value) { SelectedMenuItem?.InitializeTree(); } }
        }

        private bool _IsPortrait = true;
        public bool IsPortrait { get { return _IsPortrait; } set { _IsPortrait = value; RaisePropertyChanged("IsPortrait"); } }


        private string _PhysicalConnectionText;
        public string PhysicalConnectionText
        {
            get { return _PhysicalConnectionText; }
            set { _PhysicalConnectionText = value; RaisePropertyChanged("PhysicalConnectionText"); }
        }

        private string _SimulationConnectionText;
        public string SimulationConnectionText
        {
            get { return _SimulationConnectionText; }
            set { _SimulationConnectionText = value; RaisePropertyChanged("SimulationConnectionText"); }
        }

        #endregion

        #region Command

        /// <summary>
        /// Each read of a command property below returns a new Command instance.
        /// </summary>
        public ICommand SimulationPhysicalCommand
        {
            get => new Command(SimulationPhysicalClicked);
        }

        public ICommand SettingCommand
        {
            get => new Command(() =>
            {
                SettingsButtonClicked();
            });
        }

        /// <summary>
        /// The parameter's text picks the page: "true" shows the connection page and anything else
        /// leaves it. A request for the state already shown returns early, so IsDeviceConnected is
        /// cleared only on a real change. Example: "false" while already off the page does nothing.
        /// </summary>
        public ICommand NeWConnectionClickCommand
        {
            get
            {
                return new Command(obj =>
                {
                    if (NavigateToConnectionPage && obj.ToString() == "true")
                        return;
                    if (!NavigateToConnectionPage && obj.ToString() == "false")
                        return;

                    IsDeviceConnected = false;
                    NavigateToConnectionPage = obj.ToString() == "true";
                });
            }
        }

        /// <summary>
        /// Does nothing while no device is set or while a file transfer runs. Otherwise it opens
        /// the settings page for the current device.
        /// </summary>
        public ICommand FileExplorerClickCommand
        {
            get
            {
                return new Command(obj =>
                {
                    if (devices != null)
                    {
                        if (!devices.FileTransferOperation.IsFileTransferOperationStatus)
                        {
                            SettingsPage settingsPage = new SettingsPage(this.Container, devices, IsDeviceConnected);
                            Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(settingsPage);
                            // Selects the settings page's child at index 1 right after the push is
                            // started.
                            settingsPage.CurrentPage = settingsPage.Children[1];
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Forwards to whichever model SelectedVM holds: physical or simulation.
        /// </summary>
        public ICommand ConnectClickedCommand
        {
            get => new Command(() =>
            {
                SelectedVM.ConnectClicked();
            });
        }

        public ICommand CancelCommand
        {
            get => new Command(obj =>
            {
                SelectedVM.CancelClicked();
            });
        }

        #endregion




        #endregion

        #region Private Methods


        /// <summary>
        /// Order matters here. The resource provider is registered and then resolved back, so this
        /// instance and the container share one provider before LanguageChanged is attached.
        /// Services are registered before the event subscriptions that use them, and labels are
        /// applied last.
        /// </summary>
        private void Inititilize()
        {
            ResourceProvider = new ResourceProvider();
            ResourceProvider.SetCurrentUICulture(ProLinkSettings.Language);
            Container.RegisterInstance<IResourceProvider>(ResourceProvider);
            ResourceProvider = Container.Resolve<IResourceProvider>();
            ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
            
            IEventAggregator eventAggregator = Container.Resolve<IEventAggregator>();

            _ConnectionService = new ConnectionService(Container, eventAggregator);
            Container.RegisterInstanceWithLifetimeManager<IConnectionService>(_ConnectionService);

            // Captures the synchronization context of the thread running the constructor so that
            // other code can post to the UI thread.
            UIThreadContext.UIContext = System.Threading.SynchronizationContext.Current;

            MeterVerificationContext meterVerificationContext = new MeterVerificationContext();
            Container.RegisterInstanceWithLifetimeManager<MeterVerificationContext>(meterVerificationContext);


            // Sets a static string provider that all DeviceIdentity instances share.
            DeviceIdentity.stringProvider = ResourceProvider;
            // In Prism, the true argument keeps a strong reference to the handler, so this view
            // model stays subscribed even with no other references to it; ThreadOption.UIThread
            // delivers each event on the UI thread.
            eventAggregator.GetEvent<ProLink.Infrastructure.Events.DeviceConnectedEvent>().Subscribe(OnDeviceConnected, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<ProLink.Infrastructure.Events.ActivateDeviceEvent>().Subscribe(OnDeviceActivated, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<ProLink.Infrastructure.Events.DeviceDisconnectedEvent>().Subscribe(OnDeviceDisconnected, ThreadOption.UIThread, true);

            searchService = new ProLink.Infrastructure.SearchService(Container);
            Container.RegisterInstanceWithLifetimeManager(searchService);

            ApplyProLinkMessageBoxButtonTitle();
            ApplayLabels();
        }

        /// <summary>
        /// Each call builds a new popup bound to whatever device the devices field holds at call
        /// time.
        /// </summary>
        async Task FileExplorerNavigation_Navigate(string path, bool ishyperlink)
        {
            ProLink.FileExplorer.Views.ProLinkFileExplorerPopupPage fileExplorer = new ProLink.FileExplorer.Views.ProLinkFileExplorerPopupPage(ResourceProvider, devices);
            await fileExplorer.Navigate(path, ishyperlink);
        }

        /// <summary>
        /// Maps the extension to a file type regardless of case, for example ".CSV" gives Data, and
        /// any unlisted extension gives Unknown. It then returns the chosen path, or null when the
        /// dialog returns no result.
        /// </summary>
        async Task<string> FileExplorerNavigation_ShowDialog(string filePath, string fileExtenstion, bool isSave)
        {
            ProLink.FileExplorer.Enumeration.ProLinkFileType proLinkFileType = ProLink.FileExplorer.Enumeration.ProLinkFileType.Unknown;

            switch (fileExtenstion.ToLower())
            {
                case ".pcfg":
                    proLinkFileType = ProLink.FileExplorer.Enumeration.ProLinkFileType.PCFG;
                    break;
                case ".txt":
                    proLinkFileType = ProLink.FileExplorer.Enumeration.ProLinkFileType.Text;
                    break;
                case ".spare":
                    proLinkFileType = ProLink.FileExplorer.Enumeration.ProLinkFileType.Spare;
                    break;
                case ".xfer":
                    proLinkFileType = ProLink.FileExplorer.Enumeration.ProLinkFileType.Xfer;
                    break;
                case ".matrix":
                    proLinkFileType = ProLink.FileExplorer.Enumeration.ProLinkFileType.Matrix;
                    break;
                case ".csv":
                    proLinkFileType = ProLink.FileExplorer.Enumeration.ProLinkFileType.Data;
                    break;
                case ".pdf":
                    proLinkFileType = ProLink.FileExplorer.Enumeration.ProLinkFileType.Project;
                    break;
                case ".png":
                    proLinkFileType = ProLink.FileExplorer.Enumeration.ProLinkFileType.Contract;
                    break;
                case ".jpeg":
                    proLinkFileType = ProLink.FileExplorer.Enumeration.ProLinkFileType.Settings;
                    break;
                default:
                    proLinkFileType = ProLink.FileExplorer.Enumeration.ProLinkFileType.Unknown;
                    break;
            }

            ProLink.FileExplorer.Views.ProLinkFileExplorerPopupPage fileExplorer = new ProLink.FileExplorer.Views.ProLinkFileExplorerPopupPage(ResourceProvider, devices);
            return (await fileExplorer.ShowDialog(filePath, proLinkFileType, isSave, (ProLink.FileExplorer.Models.FileLists)null))?.Path;
        }

        /// <summary>
        /// Copies localized strings into the static message box button titles; it runs at startup
        /// and on each language change.
        /// </summary>
        void ApplyProLinkMessageBoxButtonTitle()
        {
            ProLink.MessageBox.ProLinkMessageBoxButtonTitle.Apply = ResourceProvider.GetString("Apply");
            ProLink.MessageBox.ProLinkMessageBoxButtonTitle.Cancel = ResourceProvider.GetString("Cancel");
            ProLink.MessageBox.ProLinkMessageBoxButtonTitle.Discard = ResourceProvider.GetString("Discard");
            ProLink.MessageBox.ProLinkMessageBoxButtonTitle.No = ResourceProvider.GetString("No");
            ProLink.MessageBox.ProLinkMessageBoxButtonTitle.OK = ResourceProvider.GetString("ok");
            ProLink.MessageBox.ProLinkMessageBoxButtonTitle.Yes = ResourceProvider.GetString("Yes");
            ProLink.MessageBox.ProLinkMessageBoxButtonTitle.Abort = ResourceProvider.GetString("Abort");
            ProLink.MessageBox.ProLinkMessageBoxButtonTitle.Continue = ResourceProvider.GetString("Continue");
            ProLink.MessageBox.ProLinkMessageBoxButtonTitle.DefaultViewer = ResourceProvider.GetString("DefaultViewer");
            ProLink.MessageBox.ProLinkMessageBoxButtonTitle.ProLinkFileViewer = ResourceProvider.GetString("ProLinkFileViewer");
            ProLink.MessageBox.ProLinkMessageBoxButtonTitle.Close = ResourceProvider.GetString("Close");
        }


        /// <summary>
        /// Only the selected menu item's DeviceToolsText is refreshed; other tabs keep the text
        /// they were created with.
        /// </summary>
        private void ApplayLabels()
        {
            PhysicalConnectionText = ResourceProvider.GetString("PhysicalDeviceTxt");
            SimulationConnectionText = ResourceProvider.GetString("Simulation");

            if (this.SelectedMenuItem != null)
            {
                this.SelectedMenuItem.DeviceToolsText = ResourceProvider.GetString("DeviceTools");
            }
        }

        /// <summary>
        /// AllowSettingBtnClick guards against re-entry: a second click while the first is still
        /// awaiting returns at once. From the connection page with no device, settings opens on the
        /// first modal page with no device. Otherwise the device's subscriptions are paused and
        /// settings opens for it, unless a file transfer is running.
        /// </summary>
        async Task SettingsButtonClicked()
        {
            if (!AllowSettingBtnClick)
                return;
            AllowSettingBtnClick = false;

            // Settings opens only when storage permission is granted. Either way, and after an
            // error too (logged), the button is enabled again at the end.
            try
            {
                if (await ProLink.Controls.Utils.CheckPermissions(ProLink.Controls.Permissions.Abstractions.Permission.Storage))
                {
                    if (NavigateToConnectionPage && !IsDeviceConnected)
                    {
                        NavigationParameters navigationParameter = new NavigationParameters();
                        navigationParameter.Add("Navigation", this.Container);
                        await Application.Current.MainPage.Navigation.ModalStack[0].Navigation.PushAsync(new SettingsPage(this.Container, null, false));
                    }
                    else
                    {
                        if (!devices.FileTransferOperation.IsFileTransferOperationStatus)
                        {
                            devices.PauseAllSubscription();
                            await Application.Current.MainPage.Navigation.PushAsync(new SettingsPage(this.Container, devices, IsDeviceConnected));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            AllowSettingBtnClick = true;
        }

        /// <summary>
        /// The parameter names the requested ConnectionType. If it matches the current one, nothing
        /// happens; otherwise the view toggles. Example: "Simulation" while Physical sets
        /// IsSimulationVisible true, and SelectedVM becomes the simulation model. Text that does
        /// not parse leaves the enum's default value, which is then compared in the same way.
        /// </summary>
        private void SimulationPhysicalClicked(object obj)
        {
            _ = Enum.TryParse<ConnectionType>(obj.ToString(), out ConnectionType connectionType);
            if (connectionType == this.ConnectionType)
                return;
            IsSimulationVisible = !IsSimulationVisible;
        }


        /// <summary>
        /// Both the physical and the simulation model are attached here, so changes from either are
        /// copied, whichever is shown. IsWifiStatus is read only from a DeviceConnectionViewModel;
        /// other senders of that name are ignored.
        /// </summary>
        private void DeviceConnectionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DeviceConnectionModel vm = sender as DeviceConnectionModel;
            if (e.PropertyName == "ConnectionProgress")
            {
                Progress = vm.ConnectionProgress;
            }

            if (e.PropertyName == "ConnectionStatus")
            {
                Status = vm.ConnectionStatus;
            }

            if (e.PropertyName == "IsConnectionInProgress")
            {
                IsConnecting = vm.IsConnectionInProgress;
            }

            if (e.PropertyName == "IsWifiStatus")
            {
                var wifiVm = sender as DeviceConnectionViewModel;
                if (wifiVm != null)
                {
                    IsConnecting = wifiVm.IsWifiStatus;
                }
            }
        }

        #endregion
    }
}
