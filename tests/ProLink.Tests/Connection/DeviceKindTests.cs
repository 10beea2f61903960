using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.Infrastructure;
using ProLink.Tests.HART;
using ProLink.Tests.Modbus;
using Unity;
using Xunit;

namespace ProLink.Tests.Connection
{
    /// <summary>
    /// Each kind of device a screen offers or finds, through the screens' connect path on the start's registrations
    /// (a fresh container a device): DeviceConnector -> IConnectionService.ConnectDevice -> ChannelFactory, then
    /// IConnectionService.SetupDevice with the connected data source, as DeviceConnector's completion hands it on.
    /// SetupDevice must not throw. The device class it builds (a DeviceUI) needs WPF, which the tests lack, so its
    /// resolve fails inside SetupDevice's own catch; the device is then built as ClientNDDADevice from the definition
    /// SetupDevice registered, with the ClientDevice's paths as SetupDevice hands them on, and must have a dashboard
    /// (the startup widgets of its deviceInformationSection) and a device menu.
    /// </summary>
    [Collection("SimulationScreen")]
    public class DeviceKindTests
    {
        private const string GalravioDevice = "GALRAVIO.Device.GALRAVIODevice, ProLink.DeviceUI";

        /// <summary>Connects through DeviceConnector and runs its completion, which calls SetupDevice.</summary>
        internal static IDataSourceConnector ConnectAndSetUp(UIThread ui, IUnityContainer container, NamedProperties properties)
        {
            var deviceConnector = new DeviceConnector(container);
            deviceConnector.ConnectDevice(null, new List<string> { properties.ToString() }, false);
            RunWorkerCompletedEventArgs completed = ui.RunUntilCompleted(run: true);
            IDataSourceConnector connector = Assert.Single((List<IDataSourceConnector>)completed.Result);
            Assert.True(connector.IsConnected);
            return connector;
        }

        /// <summary>The device SetupDevice builds for the data source, as ClientNDDADevice, with its dashboard and menu.</summary>
        internal static ClientNDDADevice Device(IUnityContainer container, IDataSource dataSource, string definitionName, string clientType)
        {
            DeviceDefinition definition = container.Resolve<DeviceDefinition>();
            Assert.Equal(definitionName, definition.Name);
            ClientDeviceDefinition client = definition.ClientDeviceDefinition;
            Assert.Equal(clientType, client.Type);
            Assert.NotNull(TypeLoader.LoadType(client.Type));

            var device = new ClientNDDADevice(dataSource)
            {
                ResourceProvider = container.Resolve<IResourceProvider>(),
                DeviceConfigurationPath = client.DeviceConfigurationPath,
                NDDADeviceConfigurationPath = client.ConfigurationPath,
            };
            device.Context = new DeviceContext { Device = device, ResourceProvider = device.ResourceProvider };
            device.Initialize();

            // The startup widgets DeviceUI.LoadWidgets launches, each a widget of the configuration.
            string startup = dataSource.Identity.ConnectionType.Contains("offline") ? "OfflineStartupWidgets" : "OnlineStartupWidgets";
            var widgets = (ConfigurationElement)device.DeviceConfiguration.GetSection("deviceInformationSection").GetElement(startup);
            Assert.NotEmpty(widgets.Children);
            Section widgetSection = device.DeviceConfiguration.GetSection("widgetSection");
            Assert.All(widgets.Children, widget => Assert.True(widgetSection.ContainsElement(widget.Name), widget.Name));
            var menu = (ConfigurationElement)device.DeviceConfiguration.GetSection("navigationSection").GetElement("DeviceMenuGroup");
            Assert.NotEmpty(menu.Children);
            return device;
        }

        /// <summary>Connects the HART stand-in at polling address 2 (its identity set by arguments) and checks the device.</summary>
        private static void ConnectHartStandIn(string arguments, Action<IUnityContainer, IDataSource> check)
        {
            using var meter = new HartStandIn(2, arguments);
            using var ui = new UIThread();
            IUnityContainer container = LocalConnectionService.Register(out LocalConnectionService service);
            NamedProperties properties = meter.ConnectionProperties("2");
            properties["ADDRESS"] = "2";
            IDataSource source = ConnectAndSetUp(ui, container, properties).DataSource;
            try
            {
                check(container, source);
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void HartStandIn_AsTheHartTransmitter_BecomesAGalravioDevice()
        {
            ConnectHartStandIn("", (container, source) =>
            {
                Assert.Equal(54, source.Identity.DeviceTypeCode);
                ClientNDDADevice device = Device(container, source, "HartTransmitter", GalravioDevice);
                Assert.True(device.IsFeatureEnabled("IsHart"));
                Assert.Equal(1.2345f, device.ReadValue<float>("MassFlowRate"));
            });
        }

        [Fact]
        public void HartStandIn_AsAPelvato8712ES_BecomesAPelvatoDevice()
        {
            ConnectHartStandIn("--vendor 38 --device-type 87", (container, source) =>
            {
                Assert.Equal(38, source.Identity.VendorCode);
                ClientNDDADevice device = Device(container, source, "Pelvato8712ES", "Pelvato.Device.PelvatoDevice, Pelvato.Device");
                // Its items on the HART commands: the tag of command 13; an item no command gives is not available.
                Assert.Equal("FT-101", device.ReadValue<string>("Tag_Str8").Trim());
                Assert.False(StatusCode.IsGood(device.Read("license_state_0", out object licence)));
            });
        }

        [Fact]
        public void ModbusStandIn_OverRtuAndTcp_BecomesAGalravioDevice()
        {
            using var serialMeter = ModbusStandIn.Serial("rtu");
            using var tcpMeter = ModbusStandIn.Tcp();
            foreach (NamedProperties properties in new[] { serialMeter.ConnectionProperties("galravio.modbus.serial.rtu"), tcpMeter.ConnectionProperties("galravio.modbus.serial.tcp") })
            {
                using var ui = new UIThread();
                IUnityContainer container = LocalConnectionService.Register(out LocalConnectionService service);
                IDataSource source = ConnectAndSetUp(ui, container, properties).DataSource;
                try
                {
                    ClientNDDADevice device = Device(container, source, "ModbusMeter250", GalravioDevice);
                    Assert.True(device.IsFeatureEnabled("IsModbus"));
                    Assert.Equal(12.5f, device.ReadValue<float>("MassFlowRate"));
                }
                finally
                {
                    source.Disconnect();
                }
            }
        }

        [Fact]
        public void SimulationScreen_EachDeviceItLists_BecomesADevice_TheFlowTypePicksTheDensityMeter()
        {
            var reached = new List<string>();
            IUnityContainer first = LocalConnectionService.Register(out LocalConnectionService firstService);
            List<DeviceInfo> listed = new SimulationViewModel(first).SimulationDeviceCollection.ToList();
            // Only devices with a simulation data source: not the HART transmitter, nor the Pelvato 8712ES (vendor 38,
            // which the screen's VENDOR=31 never reaches).
            Assert.Equal(new[] { "DensityMeters", "SimulatedTransmitter", "SimulatedTransmitter5700" }, listed.Select(info => info.Name).OrderBy(name => name));
            foreach (DeviceInfo info in listed)
            {
                foreach (int flowType in new[] { 0, 1 })
                {
                    using var ui = new UIThread();
                    IUnityContainer container = LocalConnectionService.Register(out LocalConnectionService service);
                    var model = new SimulationViewModel(container);
                    model.Device = model.SimulationDeviceCollection[info.Name];
                    model.SelectedDeviceVersion = (int)Math.Round(model.Version * 10);
                    model.SelectedFlowType = flowType;
                    model.Connect();
                    IDataSourceConnector connector = Assert.Single((List<IDataSourceConnector>)ui.RunUntilCompleted().Result);
                    Assert.True(connector.IsConnected);
                    service.SetupDevice(connector.DataSource);
                    string name = DeviceRegistry.Configuration.GetDeviceDefinition(connector.DataSource.Identity).Name;
                    ClientNDDADevice device = Device(container, connector.DataSource, name, GalravioDevice);
                    reached.Add(name);
                    if (name.Contains("DensityMeter"))
                    {
                        // The simulation holds the meter's option board, as a meter on HART or Modbus reports it.
                        Assert.Equal(flowType == 1 ? 21 : 22, device.ReadValue<int>("OutputOptionBoard"));
                    }
                }
            }
            Assert.Equal(new[] { "DensityMeter", "GasDensityMeter", "SimulatedTransmitter", "SimulatedTransmitter", "SimulatedTransmitter5700", "SimulatedTransmitter5700" }, reached.OrderBy(name => name));
        }
    }

    /// <summary>
    /// Each type the offline screen lists, created with the properties the offline screen gives a new configuration
    /// (OfflineDeviceViewModel.NewConnection) and opened with those its list gives (OfflineConfigurationListView),
    /// becomes a device (DeviceKindTests' path). The screen's model holds a WPF Visibility, so the test takes its
    /// list as the model makes it: the offline definitions of the registry that have a device information name.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class OfflineDeviceKindTests
    {
        [Fact]
        public void OfflineScreen_EachTypeItLists_IsCreatedAndOpensAsADevice()
        {
            List<DeviceDefinition> listed = DeviceRegistry.Configuration.GetSection("deviceSection").Children.OfType<DeviceDefinition>()
                .Where(definition => definition.IsOffline && DeviceRegistry.Configuration.GetDeviceInformation(definition.VendorCode, definition.DeviceTypeCode) != null)
                .ToList();
            Assert.Equal(new[] { "HartTransmitter", "ModbusMeter250", "OfflineDevice", "SimulatedTransmitter" }, listed.Select(definition => definition.Name).OrderBy(name => name));
            foreach (DeviceDefinition definition in listed)
            {
                string name = "kind-" + definition.Name + "-" + Guid.NewGuid().ToString("N");
                string common = "CONNECTION_TYPE=galravio.offline.database;NAME=" + name + ";DEVICE_TYPE_CODE=" + definition.DeviceTypeCode +
                    ";VERSION=" + definition.Version + ";PORT=FileSystem;";
                foreach (string properties in new[] { common + "FEATURE_KEY=0;VENDOR=31;MODE=New;EnableGasStdVolCalcs=False;", common + "ESTIMATED_TIME=0;MODE=Open;" })
                {
                    using var ui = new UIThread();
                    IUnityContainer container = LocalConnectionService.Register(out LocalConnectionService service);
                    IDataSource source = DeviceKindTests.ConnectAndSetUp(ui, container, NamedProperties.Split(properties)).DataSource;
                    try
                    {
                        DeviceKindTests.Device(container, source, definition.Name, "GALRAVIO.Device.GALRAVIODevice, ProLink.DeviceUI");
                    }
                    finally
                    {
                        source.Disconnect();
                    }
                }
            }
        }
    }
}
