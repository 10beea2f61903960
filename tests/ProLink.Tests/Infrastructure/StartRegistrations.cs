/*
 * Builds a Unity container the way the start fills it for these parts. It registers the container
 * itself, an event aggregator, an en-US resource provider, an initialized basic license service,
 * and one ConnectionService per container. Each call returns a fresh container. The resource
 * provider is also set on the static DeviceIdentity.stringProvider, so the last container created
 * sets it for the whole process.
 */
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using ProLink.Core;
using ProLink.Core.Client.Connection;
using ProLink.Infrastructure;
using ProLink.StringProvider;
using Unity;
using Unity.Lifetime;

namespace ProLink.Tests.Infrastructure
{
    /// <summary>
    /// The container as the start (ProLink Bootstrapper) fills it for these parts.
    /// </summary>
    internal static class StartRegistrations
    {
        public static IUnityContainer Create()
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<IUnityContainer>(container);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            var resourceProvider = new ResourceProvider();
            resourceProvider.SetCurrentUICulture("en-US");
            container.RegisterInstance<IResourceProvider>(resourceProvider);
            DeviceIdentity.stringProvider = resourceProvider;
            var licenseService = new BasicLicenseService(container);
            // The license service is initialized before it is registered, so anything that
            // resolves it gets a ready service.
            licenseService.Initialize();
            container.RegisterInstance<ILicenseService>(licenseService);
            // The container-controlled lifetime makes every resolve of IConnectionService from
            // this container share one instance.
            container.RegisterType<IConnectionService, ConnectionService>(new ContainerControlledLifetimeManager());
            return container;
        }
    }
}
