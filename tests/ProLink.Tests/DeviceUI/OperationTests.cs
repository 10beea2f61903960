using System.ComponentModel;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.StringProvider;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// Operations of ProLink.DeviceUI run as a widget runs them: DeviceWidget.ExecuteOperation finds the name in
    /// the simulated transmitter's operationSection (ConfigFiles/Simulation/SimulatedTransmitterOperations.xml),
    /// CompactContainer builds the type with the widget, and the operation works on the simulated device.
    /// </summary>
    // Not beside MeterVerificationTests: both use the simulated transmitter at address 1, which Stop ends.
    [Collection("OfflineDatabase")]
    public class OperationTests
    {
        private static DeviceWidget Connect()
        {
            var resourceProvider = new ResourceProvider();
            resourceProvider.SetCurrentUICulture("en-US");
            DeviceIdentity.stringProvider = resourceProvider;

            NamedProperties properties = NamedProperties.Split(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;");
            IDataSourceConnector connector = ChannelFactory.GetDeviceConnector(properties);
            Assert.True(StatusCode.IsGood(connector.Initialize(properties)));
            connector.ConnectionBackgroundWorker = new BackgroundWorker { WorkerReportsProgress = true };
            Assert.True(StatusCode.IsGood(connector.Connect()));

            // ConnectionService.SetupDevice, as ClientNDDADevice (GALRAVIODevice's DeviceUI needs WPF).
            ClientDeviceDefinition client = DeviceRegistry.Configuration.GetDeviceDefinition(connector.DataSource.Identity).ClientDeviceDefinition;
            var device = new ClientNDDADevice(connector.DataSource)
            {
                ResourceProvider = resourceProvider,
                DeviceConfigurationPath = client.DeviceConfigurationPath,
                NDDADeviceConfigurationPath = client.ConfigurationPath,
            };
            device.Context = new DeviceContext { Device = device, ResourceProvider = resourceProvider };
            device.Initialize();
            // ProLinkWidgetControl.Initialize's widget.
            return new DeviceWidget(device.Context) { Device = device, ResourceProvider = resourceProvider };
        }

        private static object Read(DeviceWidget widget, string name)
        {
            ItemValueResult result;
            DiagnosticInfo diagnosticInfo;
            Assert.True(StatusCode.IsGood(widget.Device.Read(new OperationContext(), new Item(name), out result, out diagnosticInfo)));
            return result.Value;
        }

        [Fact]
        public void ResetFillTotal_ClearsTheBatchCurrentTotal()
        {
            DeviceWidget widget = Connect();
            try
            {
                Assert.True(StatusCode.IsGood(widget.Device.Write("BatchAmount", 2.5f)));
                Assert.NotEqual(0f, Read(widget, "DiscreteBatchCurrentTotal"));

                Assert.True(widget.ExecuteOperation("ResetFillTotal"));

                Assert.Equal(0f, Read(widget, "DiscreteBatchCurrentTotal"));
                Assert.Equal(1, Read(widget, "ResetDiscreteBatchCurrentTotal"));
            }
            finally
            {
                widget.Device.Stop();
            }
        }
    }
}
