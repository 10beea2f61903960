using System;
using System.ComponentModel;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.StringProvider;
using Xunit;

namespace ProLink.Tests.GALRAVIODevice
{
    /// <summary>
    /// The simulated transmitter's features, loaded by ClientNDDADevice from the featureSection of the device
    /// configuration its ClientDevice definition names (ConfigFiles/Simulation), as ConnectionService.SetupDevice
    /// builds the device (here as ClientNDDADevice: GALRAVIODevice's DeviceUI needs WPF).
    /// </summary>
    public class FeatureTests
    {
        private static ClientNDDADevice Connect(int protocol)
        {
            var resourceProvider = new ResourceProvider();
            resourceProvider.SetCurrentUICulture("en-US");
            DeviceIdentity.stringProvider = resourceProvider;

            // As the simulation screen sets them; Protocol 1 simulates a Modbus device, 2 a HART one.
            NamedProperties properties = NamedProperties.Split(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;Protocol=" + protocol + ";");
            IDataSourceConnector connector = ChannelFactory.GetDeviceConnector(properties);
            Assert.True(StatusCode.IsGood(connector.Initialize(properties)));
            connector.ConnectionBackgroundWorker = new BackgroundWorker { WorkerReportsProgress = true };
            Assert.True(StatusCode.IsGood(connector.Connect()));

            // ConnectionService.SetupDevice: the ClientDevice definition gives the configuration paths.
            ClientDeviceDefinition client = DeviceRegistry.Configuration.GetDeviceDefinition(connector.DataSource.Identity).ClientDeviceDefinition;
            Assert.Equal("GALRAVIO.Device.GALRAVIODevice, ProLink.DeviceUI", client.Type);
            var device = new ClientNDDADevice(connector.DataSource)
            {
                ResourceProvider = resourceProvider,
                DeviceConfigurationPath = client.DeviceConfigurationPath,
                NDDADeviceConfigurationPath = client.ConfigurationPath,
            };
            // DeviceUI.InitializeContext's context, without the UI parts.
            device.Context = new DeviceContext { Device = device, ResourceProvider = resourceProvider };
            device.Initialize();
            return device;
        }

        [Fact]
        public void SecureModeFeatures_FollowTheStartUpSwitches()
        {
            string[] args = ProLinkPath.Args;
            ProLinkPath.Args = new[] { "-FieldOps" };
            ClientNDDADevice device = Connect(2);
            try
            {
                Assert.True(device.IsFeatureEnabled("IsNewSensorEnabled"));
                Assert.False(device.IsFeatureEnabled("IsAlertSimulationEnabled"));
                Assert.False(device.IsFeatureEnabled("IsLDOptimizationEnabled"));
            }
            finally
            {
                device.Stop();
                ProLinkPath.Args = args;
            }
        }

        [Fact]
        public void IsModbusAndIsHart_FollowTheSimulatedDevicesFeatureValues()
        {
            ClientNDDADevice device = Connect(1);
            try
            {
                Assert.True(device.IsFeatureEnabled("IsModbus"));
                Assert.False(device.IsFeatureEnabled("IsHart"));

                // The rule reads the item on each question, so a new value answers at once.
                Assert.True(StatusCode.IsGood(device.Write("ModbusFeatureValue", false)));
                Assert.False(device.IsFeatureEnabled("IsModbus"));
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void FeatureNameTheDefinitionLacks_IsReportedDisabled()
        {
            ClientNDDADevice device = Connect(2);
            try
            {
                Assert.True(device.IsFeatureEnabled("IsSimulation"));
                Assert.False(device.IsFeatureEnabled("IsNoSuchFeature"));
                Assert.True(device.IsFeatureSetMatch("IsSimulation And Not IsNoSuchFeature"));
                Assert.Null(device.GetOrCreateFeature("IsNoSuchFeature"));
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
