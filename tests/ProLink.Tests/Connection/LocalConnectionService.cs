using System.Collections.Generic;
using Microsoft.Practices.Composite.Events;
using ProLink.Core;
using ProLink.Core.Client.Connection;
using ProLink.Infrastructure;
using Unity;
using Unity.Lifetime;

namespace ProLink.Tests.Connection
{
    /// <summary>
    /// The start's ConnectionService with its connect as it is, less the OPC UA warning message box of its catch
    /// (WPF, which the tests lack and whose mere presence stops the method from running here): LocalNetwork hands
    /// the connection string to ChannelFactory. It keeps the strings it is given.
    /// </summary>
    internal sealed class LocalConnectionService : ConnectionService, IConnectionService
    {
        public LocalConnectionService(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
        }

        public List<string> ConnectionStrings { get; } = new List<string>();

        StatusCode IConnectionService.ConnectDevice(string serverUrl, string deviceConnectionString, out IDataSourceConnector deviceConnection)
        {
            ConnectionStrings.Add(deviceConnectionString);
            return new LocalNetwork().Connect(deviceConnectionString, out deviceConnection);
        }

        /// <summary>The start's registrations with this connection service.</summary>
        public static IUnityContainer Register(out LocalConnectionService service)
        {
            IUnityContainer container = Infrastructure.StartRegistrations.Create();
            container.RegisterType<IConnectionService, LocalConnectionService>(new ContainerControlledLifetimeManager());
            service = (LocalConnectionService)container.Resolve<IConnectionService>();
            return container;
        }
    }
}
