using System.ComponentModel;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.StringProvider;
using Xunit;

namespace ProLink.Tests.Density
{
    /// <summary>
    /// The simulated density meter of ConfigFiles/Density as the program connects it: the simulation
    /// screen's connection properties through ChannelFactory, then the device built from the ClientDevice
    /// definition as ConnectionService.SetupDevice builds it (as ClientNDDADevice: its DeviceUI needs WPF).
    /// </summary>
    internal static class DensityMeter
    {
        public const int ForkDensityBoard = 22, GasBoard = 21;

        /// <summary>A fork density meter (option board 22, device type 0) or a specific gravity gas meter (board 21, type 1).</summary>
        public static IDataSourceConnector Connect(int featureKey, int board = ForkDensityBoard)
        {
            var resourceProvider = new ResourceProvider();
            resourceProvider.SetCurrentUICulture("en-US");
            DeviceIdentity.stringProvider = resourceProvider;

            NamedProperties properties = NamedProperties.Split(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=61;VENDOR=31;VERSION=10;ADDRESS=1;PORT=SIMULATION;" +
                "FEATURE_KEY=" + featureKey + ";OrionDeviceBoardType=" + board + ";OrionDeviceType=" + (board == GasBoard ? 1 : 0) + ";");
            IDataSourceConnector connector = ChannelFactory.GetDeviceConnector(properties);
            Assert.True(StatusCode.IsGood(connector.Initialize(properties)));
            connector.ConnectionBackgroundWorker = new BackgroundWorker { WorkerReportsProgress = true };
            Assert.True(StatusCode.IsGood(connector.Connect()));
            return connector;
        }

        public static ClientNDDADevice ConnectDevice(int board = ForkDensityBoard, int featureKey = 0)
        {
            IDataSourceConnector connector = Connect(featureKey, board);
            ClientDeviceDefinition client = DeviceRegistry.Configuration.GetDeviceDefinition(connector.DataSource.Identity).ClientDeviceDefinition;
            var device = new ClientNDDADevice(connector.DataSource)
            {
                ResourceProvider = (IResourceProvider)DeviceIdentity.stringProvider,
                DeviceConfigurationPath = client.DeviceConfigurationPath,
                NDDADeviceConfigurationPath = client.ConfigurationPath,
            };
            device.Context = new DeviceContext { Device = device, ResourceProvider = device.ResourceProvider };
            device.Initialize();
            return device;
        }
    }
}
