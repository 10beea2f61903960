using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using Connection.ConnectionViews;
using Connection.View;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Composite.Presentation.Regions;
using Microsoft.Practices.Composite.Regions;
using ProLink.Core;
using ProLink.Core.Client.Connection;
using ProLink.Core.Util;
using ProLink.Infrastructure;
using ProLink.StringProvider;
using Unity;
using Unity.Lifetime;

namespace ProLink.Shell
{
    /// <summary>
    /// Creates the Unity container and the event aggregator, registers the services the parts
    /// resolve, sets the statics they read and shows the shell window.
    /// </summary>
    public class Bootstrapper
    {
        public IUnityContainer Container { get; private set; }

        public void Run(string[] args)
        {
            ProLinkPath.Args = args;
            UIThreadContext.UIContext = SynchronizationContext.Current;

            Container = new UnityContainer();
            Container.RegisterInstance<IUnityContainer>(Container);
            Container.RegisterInstance<IEventAggregator>(new EventAggregator());

            var resourceProvider = new ResourceProvider();
            resourceProvider.SetCurrentUICulture(ProLinkSettings.Language);
            Container.RegisterInstance<IResourceProvider>(resourceProvider);
            // Connectors and device identities read their status texts through this static.
            DeviceIdentity.stringProvider = resourceProvider;
            // The edition's licence service. Basic is the one whose Initialize also gives the message box
            // its button captions (ProLinkMessageBoxButton) from the resource provider.
            var licenseService = new BasicLicenseService(Container);
            licenseService.Initialize();
            Container.RegisterInstance<ILicenseService>(licenseService);
            // One connection service keeps the list of connected devices for every view; DeviceFinder and
            // DeviceConnector hand on to it.
            Container.RegisterType<IConnectionService, ConnectionService>(new ContainerControlledLifetimeManager());

            var shell = new Shell();
            Container.RegisterInstance<Window>("Shell", shell);
            // The owner of the message boxes and dialogs the device screens open.
            ProLink.Controls.ProlinkWindowOwner.WindowOwner = shell;
            // The device tabs show the views of the "DeviceRegion" region and select the active one.
            var regionManager = new RegionManager();
            var deviceRegion = new Region("DeviceRegion");
            regionManager.Regions.Add(deviceRegion);
            shell.DeviceTabs.ItemsSource = deviceRegion.Views;
            ((INotifyCollectionChanged)deviceRegion.ActiveViews).CollectionChanged +=
                (sender, e) => shell.DeviceTabs.SelectedItem = deviceRegion.ActiveViews.FirstOrDefault();
            Container.RegisterInstance<IRegionManager>(regionManager);
            // The device screens' module registers IDeviceUI.
            Container.Resolve<ProLink.DeviceUI.DeviceUIModule>().Initialize();

            // The connection screens (Connection); the start opens on the physical device connection.
            IEventAggregator eventAggregator = Container.Resolve<IEventAggregator>();
            shell.ConnectView = () => new MainConnectionView(Container, eventAggregator);
            shell.SimulationView = () => new SimulationView(Container, eventAggregator);
            shell.OfflineView = () => new OfflineLogFile(Container, eventAggregator);
            shell.GuidedConnectView = () => new GuidedConnnectionWizardMainView(Container, eventAggregator);
            shell.ApplyLabels(resourceProvider);
            shell.ShowInLine(shell.ConnectView());

            Application.Current.MainWindow = shell;
            shell.Show();
        }
    }
}
