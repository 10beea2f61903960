using System.Collections.Generic;
using Connection.ConnectionViews.ConnectionModels;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client.Connection;
using ProLink.Infrastructure;
using ProLink.Tests.HART;
using ProLink.Tests.Modbus;
using Unity;
using Xunit;

namespace ProLink.Tests.Connection
{
    /// <summary>
    /// The connection screens' models on the start's registrations, as their bound controls leave them: two simulated
    /// devices set up one after the other by the connection service, and the protocol screen's HART and Modbus TCP
    /// polls against the meter stand-ins.
    /// </summary>
    [Collection("SimulationScreen")]
    public class ConnectionScreenTests
    {
        /// <summary>The licence service of the edition the protocol screen offers Modbus TCP to.</summary>
        private sealed class PowerLicenseService : BasicLicenseService
        {
            /// <summary>
            /// Its only change from BasicLicenseService is that ProductType is set to POWER after
            /// the base constructor has run.
            /// </summary>
            public PowerLicenseService(IUnityContainer container) : base(container)
            {
                ProductType = ProductTypes.POWER;
            }
        }

        /// <summary>
        /// Starts the model's poll, pumps the UI thread until the poll completes, and requires
        /// exactly one identity in the result. Assert.Single fails the test whether the poll finds
        /// no device or several.
        /// </summary>
        private static DeviceIdentity PollSingle(UIThread ui, DeviceConnectionViewModel model)
        {
            model.PollDevice();
            var found = (DeviceIdentifierList)ui.RunUntilCompleted().Result;
            return Assert.Single(found);
        }

        [Fact]
        public void SimulationView_TwoDevicesSetUpOneAfterTheOther_BothKeepReadingGoodValues()
        {
            using var ui = new UIThread();
            // Besides the container, Register hands out the service itself, which the loop below
            // casts to IConnectionService to set each device up.
            IUnityContainer container = LocalConnectionService.Register(out LocalConnectionService service);
            var model = new SimulationViewModel(container);
            // The screen opens on a device the registry offers.
            Assert.Contains(model.Device, model.SimulationDeviceCollection);

            model.Device = model.SimulationDeviceCollection["SimulatedTransmitter"];
            // The device and its version are chosen once, so both connections below use the same
            // selection.
            model.SelectedDeviceVersion = 63;
            var sources = new List<IDataSource>();
            // Two connects with the same selection must give two devices with different DeviceIDs,
            // which is checked after the loop. Each connector's DataSource is kept so that both
            // can be read after the second setup.
            for (int i = 0; i < 2; i++)
            {
                model.Connect();
                var connector = Assert.Single((List<IDataSourceConnector>)ui.RunUntilCompleted().Result);
                Assert.True(connector.IsConnected);
                // As DeviceConnector's completion hands each connected device on.
                ((IConnectionService)service).SetupDevice(connector.DataSource);
                sources.Add(connector.DataSource);
            }

            Assert.NotEqual(sources[0].DeviceID, sources[1].DeviceID);
            foreach (IDataSource source in sources)
            {
                // Reading MassFlowRate from both sources after both setups shows that setting up
                // the second device left the first one working. Both the call's status and the
                // result's own status must be good.
                Assert.True(StatusCode.IsGood(source.Read(new OperationContext(), new Item("MassFlowRate"), out ItemValueResult result, out DiagnosticInfo diagnosticInfo)));
                Assert.True(StatusCode.IsGood(result.StatusCode));
                source.Disconnect();
            }
        }

        [Fact]
        public void ProtocolView_HartPoll_TheScreensPrimaryMasterFindsTheMeter()
        {
            using var meter = new HartStandIn();
            using var ui = new UIThread();
            var model = new DeviceConnectionViewModel(LocalConnectionService.Register(out _));
            model.ConnectionType = model.ConnectionTypeCollection["HartBell202"];
            // Choosing the HART connection type leaves the master type at Primary, with no further
            // setting.
            Assert.Equal("Primary", model.MasterType.Name);
            model.SelectedPortText = meter.HostEnd;
            // The range holds only address 0, so the single device found must answer there.
            model.PollAddressRange = "0";

            DeviceIdentity found = PollSingle(ui, model);
            Assert.Equal(0, found.Address);
            Assert.Equal(54, found.DeviceTypeCode);
        }

        [Fact]
        public void ProtocolView_ModbusTcpPoll_OfferedToThePowerEdition_FindsTheMeter()
        {
            using var meter = ModbusStandIn.Tcp();
            using var ui = new UIThread();
            IUnityContainer container = LocalConnectionService.Register(out _);
            // Registered before the model is built, so the model reads the power edition's licence
            // when it fills its connection types.
            container.RegisterInstance<ILicenseService>(new PowerLicenseService(container));
            var model = new DeviceConnectionViewModel(container);
            model.ConnectionType = model.ConnectionTypeCollection["ModbusTCP"];
            model.StartIPAddress = model.EndIPAddress = "127.0.0.1";
            model.IPPort = meter.Port;

            DeviceIdentity found = PollSingle(ui, model);
            // The identity's address must match the model's ModbusAddress setting.
            Assert.Equal(model.ModbusAddress, found.Address);
            Assert.Equal(250, found.DeviceTypeCode);
        }
    }
}
