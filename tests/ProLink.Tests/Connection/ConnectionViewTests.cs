using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Connection.ConnectionViews.ConnectionModels;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client.Connection;
using ProLink.Infrastructure;
using ProLink.Tests.Modbus;
using Unity;
using Xunit;

namespace ProLink.Tests.Connection
{
    /// <summary>
    /// The connection screens' models on the start's registrations: what they build from their settings goes
    /// DeviceConnector -> IConnectionService -> LocalNetwork -> ChannelFactory, as the screens' Connect buttons
    /// send it, to the simulated transmitter of ConfigFiles/Simulation or the Modbus meter stand-in.
    /// </summary>
    // The simulation screen takes each connect's address from its static next address: its tests run one at a time.
    [Collection("SimulationScreen")]
    public class ConnectionViewTests
    {
        private static IDataSourceConnector SingleConnector(UIThread ui)
        {
            var tried = (List<IDataSourceConnector>)ui.RunUntilCompleted().Result;
            return Assert.Single(tried);
        }

        private static object[] Values(NamedProperties properties, params string[] names)
        {
            return names.Select(name => properties[name]).ToArray();
        }

        [Fact]
        public void SimulationView_Connect_TheRegistrysSimulatedTransmitterConnectsWithTheViewsProperties()
        {
            using var ui = new UIThread();
            var model = new SimulationViewModel(LocalConnectionService.Register(out LocalConnectionService service));

            // The screen lists the registry's simulation devices with their versions (revision 63 as 6.3).
            model.Device = model.SimulationDeviceCollection["SimulatedTransmitter"];
            Assert.Equal(52, model.DeviceTypecode);
            Assert.Equal(6.3, model.Version);
            model.SelectedDeviceVersion = 63;
            model.DeviceTag = "FT-101";
            model.FeatureKey = 0x800;
            model.SelectedFlowType = 1;
            int address = SimulationViewModel.Address;
            model.Connect();

            IDataSourceConnector connector = SingleConnector(ui);
            NamedProperties sent = NamedProperties.Split(Assert.Single(service.ConnectionStrings));
            Assert.Equal(new object[] { "galravio.simulation", "52", address.ToString(), "63", "SIMULATION", "2048", "31", "True", "FT-101" },
                Values(sent, "CONNECTION_TYPE", "DEVICE_TYPE_CODE", "ADDRESS", "VERSION", "PORT", "FEATURE_KEY", "VENDOR", "EnableGasStdVolCalcs", "Tag_Str8"));
            Assert.True(connector.IsConnected);
            Assert.Equal(52, connector.DataSource.Identity.DeviceTypeCode);
            Assert.Equal(address, connector.DataSource.Identity.Address);
            // Each connect takes the next address, so a second simulated device is a device of its own.
            Assert.Equal(address + 1, SimulationViewModel.Address);
        }

        [Fact]
        public void ProtocolView_ModbusRTU_TheMeterOnTheLineAnswersTheViewsSerialSettings()
        {
            using var meter = ModbusStandIn.Serial("rtu");
            using var ui = new UIThread();
            var model = new DeviceConnectionViewModel(LocalConnectionService.Register(out LocalConnectionService service));

            // The start's Basic edition is not offered Modbus TCP; Modbus RTU takes its line defaults.
            Assert.False(model.ConnectionTypeCollection.Contains("ModbusTCP"));
            model.ConnectionType = model.ConnectionTypeCollection["ModbusRTU"];
            Assert.Equal(new object[] { "38400", "0", 0 }, new[] { model.BaudRate.Value, model.Parity.Value, model.StopBits.Value });
            model.BaudRate = model.BaudRateCollection["9600"];
            model.Address = 1;
            model.SelectedPortText = meter.HostEnd;
            model.PhysicalConnectDevice();

            IDataSourceConnector connector = SingleConnector(ui);
            try
            {
                NamedProperties sent = NamedProperties.Split(Assert.Single(service.ConnectionStrings));
                Assert.Equal(new object[] { "galravio.modbus.serial.rtu", "1", meter.HostEnd, "9600", "0", "0" },
                    Values(sent, "CONNECTION_TYPE", "ADDRESS", "PORT", "BAUDRATE", "STOP_BITS", "PARITY"));
                // The meter answered: the finder read its identity, which the registry's Modbus meter matches, and
                // the connector opened it on the register map.
                Assert.True(connector.IsConnected);
                Assert.True(connector.IsDeviceSupported);
                Assert.Equal(new[] { 31, 250 }, new[] { connector.DataSource.Identity.VendorCode, connector.DataSource.Identity.DeviceTypeCode });
            }
            finally
            {
                connector.DataSource?.Disconnect();
            }
        }

        [Fact]
        public void GuidedView_NoSerialPortFound_ComposesNoConnectionStrings()
        {
            var model = new global::Connection.GuidedConnectionViewModel(LocalConnectionService.Register(out _));
            // A machine with no serial port leaves the port unselected.
            model.GuidedPort = null;
            Assert.Empty(model.ComposeConnectionString());
        }

        [Fact]
        public void RefusedConnect_NoMeterAnswering_IsReportedAsNoDeviceConnectedNorCancelled()
        {
            using var line = ModbusStandIn.Serial(null);
            using var ui = new UIThread();
            IUnityContainer container = LocalConnectionService.Register(out LocalConnectionService service);
            var model = new DeviceConnectionViewModel(container);
            model.ConnectionType = model.ConnectionTypeCollection["ModbusRTU"];
            model.Address = 1;
            model.SelectedPortText = line.HostEnd;
            model.PhysicalConnectDevice();
            IDataSourceConnector connector = SingleConnector(ui);
            Assert.False(connector.IsConnected);
            Assert.Null(connector.DataSource);

            // What the screens' connector reports for it: neither connected nor cancelled, the case in which each
            // screen shows DeviceNotFound_Message.
            var connector2 = new DeviceConnector(container);
            DeviceConnectionEventArgs completed = null;
            connector2.ConnectionCompleted += (sender, args) => completed = args;
            connector2.ConnectDevice(null, service.ConnectionStrings, false);
            ui.RunUntilCompleted(run: true);
            Assert.False(completed.IsDeviceConnected);
            Assert.False(completed.IsConnectionCancelled);
            Assert.True(completed.IsDeviceSupported);
            Assert.Equal(100, completed.Progress);
        }
    }
}
