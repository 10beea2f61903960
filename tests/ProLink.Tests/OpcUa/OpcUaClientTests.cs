/*
 * Tests drive OpcUaServerConnection and OpcUaDataSource against a ScriptedSession that records
 * every method call, read and write it receives. The constructor builds a node tree (System, then
 * Network with its methods, then Devices with one device folder of three items) and gives MassFlow
 * and Tag values. The first test scripts the Network methods' answers, connects, checks the call
 * order and arguments, then reads and writes through the connector's data source. The other tests
 * start from ConnectedDataSource and set per-node statuses or method answers to check where bad
 * results land.
 */
using System.Linq;
using Opc.Ua;
using ProLink.Core;
using ProLink.OpcUa.Client;
using Xunit;
using OperationContext = ProLink.Core.OperationContext;
using StatusCode = ProLink.Core.StatusCode;
using DiagnosticInfo = ProLink.Core.DiagnosticInfo;

namespace ProLink.Tests.OpcUa
{
    /// <summary>
    /// The client reaching a device through a server: the connection hands out the connector, the connector drives
    /// the server's Network methods and builds the data source, and the data source turns item reads and writes into
    /// the Read, Write and Call services of its session.
    /// </summary>
    public class OpcUaClientTests
    {
        /// <summary>
        /// Names both the device folder under Devices and the id the scripted methods answer with,
        /// so item reads and writes land on nodes under that folder.
        /// </summary>
        private const string DeviceId = "SIM-1";
        /// <summary>
        /// Xunit creates a new instance for each test, so the session's Values, Statuses, Calls,
        /// Reads and Writes start empty in every test.
        /// </summary>
        private readonly ScriptedSession _Session = new ScriptedSession();
        private readonly OpcUaServerConnection _Connection;
        private readonly NodeId _Network, _MassFlow, _Tag, _Density;

        public OpcUaClientTests()
        {
            // Add returns the new node's id, which is what lets each later Add hang a child under
            // it.
            NodeId system = _Session.Add(new NodeId(Objects.ObjectsFolder), "System");
            _Network = _Session.Add(system, "Network");
            // Every Network method is a child of _Network; the first test asserts that every call
            // targets that node.
            foreach (string method in new[] { "InitializeConnect", "ConnectDevice", "IsConnectionInProgress", "IsDeviceConnected",
                "GetConnectedDeviceId", "GetConnectedDeviceIdentifier", "GetDeviceCommunicationStatus", "Disconnect" })
            {
                _Session.Add(_Network, method);
            }
            NodeId device = _Session.Add(_Session.Add(_Network, "Devices"), DeviceId);
            _MassFlow = _Session.Add(device, "MassFlow");
            _Tag = _Session.Add(device, "Tag");
            _Density = _Session.Add(device, "Density");
            // Density gets no value here; the read test gives it only a bad status.
            _Session.Values[_MassFlow] = 12.5f;
            _Session.Values[_Tag] = "FT-101";

            // The connection uses the scripted session directly, with no server to reach.
            _Connection = new OpcUaServerConnection { Session = _Session };
        }

        private static ItemCollection Items(params string[] names)
        {
            var items = new ItemCollection();
            foreach (string name in names) items.Add(new Item(name));
            return items;
        }

        /// <summary>
        /// Sets Identity by hand instead of scripting the connect methods; the communication-status
        /// test shows that Connect records no method call on the session.
        /// </summary>
        private OpcUaDataSource ConnectedDataSource()
        {
            var dataSource = new OpcUaDataSource(_Connection, DeviceId);
            dataSource.Connect();
            dataSource.Identity = new DeviceIdentity { DeviceID = DeviceId };
            return dataSource;
        }

        [Fact]
        public void Connector_ConnectsThroughTheNetworkMethods_AndItsDataSourceReadsAndWritesThroughTheSession()
        {
            // InitializeConnect returns this id, and each later Network call must pass it back as
            // its only input.
            var connectionId = new Uuid(System.Guid.NewGuid());
            _Session.Methods["InitializeConnect"] = inputs => new object[] { connectionId };
            _Session.Methods["IsConnectionInProgress"] = inputs => new object[] { false };
            _Session.Methods["IsDeviceConnected"] = inputs => new object[] { true };
            _Session.Methods["GetConnectedDeviceId"] = inputs => new object[] { DeviceId };
            _Session.Methods["GetConnectedDeviceIdentifier"] = inputs =>
                new object[] { Serializer<DeviceIdentity>.SerializeObject(new DeviceIdentity { DeviceID = DeviceId }) };

            IDataSourceConnector connector;
            // Connect only hands out the connector; Initialize and Connect on the connector are
            // what drive the Network method sequence checked below.
            Assert.True(StatusCode.IsGood(_Connection.Connect("CONNECTION_TYPE=Simulation;", out connector)));
            connector.Initialize(NamedProperties.Split("CONNECTION_TYPE=Simulation;"));
            connector.Connect();

            Assert.Equal(new[] { "InitializeConnect", "ConnectDevice", "IsConnectionInProgress", "IsDeviceConnected", "GetConnectedDeviceId", "GetConnectedDeviceIdentifier" },
                _Session.Calls.Select(call => call.Item1).ToArray());
            // Only the first call gets the connection string; it is passed through unchanged.
            Assert.Equal("CONNECTION_TYPE=Simulation;", _Session.Calls[0].Item3.Single());
            Assert.All(_Session.Calls.Skip(1), call => Assert.Equal(connectionId, call.Item3.Single()));
            Assert.All(_Session.Calls, call => Assert.Equal(_Network, call.Item2));
            Assert.True(connector.IsConnected);

            IDataSource dataSource = connector.DataSource;
            Assert.Equal(DeviceId, dataSource.Identity.DeviceID);

            var values = new ItemValueResult[2];
            // Both items go out in one Read service request, each asking for the Value attribute.
            Assert.True(StatusCode.IsGood(dataSource.Read(new OperationContext(), Items("MassFlow", "Tag"), values, new DiagnosticInfo[2])));
            Assert.Equal(new[] { _MassFlow, _Tag }, _Session.Reads.Single().Select(node => node.NodeId).ToArray());
            Assert.All(_Session.Reads.Single(), node => Assert.Equal(Attributes.Value, node.AttributeId));
            Assert.Equal(new object[] { 12.5f, "FT-101" }, values.Select(value => value.Value).ToArray());

            var toWrite = new ItemValueCollection { new ItemValue("Tag", "FT-202") };
            var results = new ItemResult[1];
            Assert.True(StatusCode.IsGood(dataSource.Write(new OperationContext(), toWrite, results, new DiagnosticInfo[1])));
            WriteValue written = _Session.Writes.Single().Single();
            Assert.Equal(_Tag, written.NodeId);
            Assert.Equal("FT-202", written.Value.Value);
            // A status of 0 is good.
            Assert.True(results[0].StatusCode == 0u);
        }

        [Fact]
        public void Read_UnknownItemKeepsItsSlot_BadServerStatusBecomesBad_CollectionReadStopsAtTheUnknownItem()
        {
            OpcUaDataSource dataSource = ConnectedDataSource();
            _Session.Statuses[_Density] = StatusCodes.BadNoDataAvailable;

            var values = new ItemValueResult[3];
            dataSource.Read(new OperationContext(), Items("MassFlow", "NoSuchItem", "Density"), values, new DiagnosticInfo[3]);
            // NoSuchItem is left out of the request, so only two nodes are read, yet values keeps
            // three slots: slot 0 holds 12.5, slot 1 the unknown item's own status, and slot 2
            // plain Bad in place of the server's BadNoDataAvailable.
            Assert.Equal(new[] { _MassFlow, _Density }, _Session.Reads.Single().Select(node => node.NodeId).ToArray());
            Assert.Equal(12.5f, values[0].Value);
            Assert.True(values[1].StatusCode == 0x80330000u);
            Assert.True(values[2].StatusCode == StatusCodes.Bad);

            ItemValueResultCollection collection;
            ProLink.Core.DiagnosticInfoCollection diagnostics;
            // The collection overload returns a bad status and an empty collection when any item
            // is unknown, and Reads still holds one request, so it sends nothing to the server.
            StatusCode status = dataSource.Read(new OperationContext(), Items("MassFlow", "NoSuchItem"), out collection, out diagnostics);
            Assert.True(status == 0x80050000u);
            Assert.Empty(collection);
            Assert.Single(_Session.Reads);
        }

        [Fact]
        public void Write_RefusedOrUnknownItem_GivesItsStatusInItsSlotAndOverall()
        {
            OpcUaDataSource dataSource = ConnectedDataSource();
            _Session.Statuses[_MassFlow] = StatusCodes.BadNotWritable;

            // Three writes: Tag is accepted, MassFlow is refused by the server, and NoSuchItem is
            // unknown.
            var toWrite = new ItemValueCollection { new ItemValue("Tag", "FT-202"), new ItemValue("MassFlow", 1f), new ItemValue("NoSuchItem", 2) };
            var results = new ItemResult[3];
            StatusCode status = dataSource.Write(new OperationContext(), toWrite, results, new DiagnosticInfo[3]);

            // Only the two known items reach the Write service, in their original order.
            Assert.Equal(new[] { _Tag, _MassFlow }, _Session.Writes.Single().Select(node => node.NodeId).ToArray());
            Assert.True(results[0].StatusCode == 0u);
            Assert.True(results[1].StatusCode == StatusCodes.BadNotWritable);
            Assert.True(results[2].StatusCode == 0x80330000u);
            // The overall status is the server's refusal, not the unknown item's status.
            Assert.True(status == StatusCodes.BadNotWritable);
        }

        [Fact]
        public void GetCommunicationStatus_CallsTheNetworkMethodForTheDevice_AndGivesOneWithoutAnAnswer()
        {
            OpcUaDataSource dataSource = ConnectedDataSource();
            // With no script for GetDeviceCommunicationStatus, the data source answers 1; once the
            // method returns 0, it answers 0.
            Assert.Equal(1, dataSource.GetCommunicationStatus());

            _Session.Methods["GetDeviceCommunicationStatus"] = inputs => new object[] { 0 };
            Assert.Equal(0, dataSource.GetCommunicationStatus());
            // Each call passes DeviceId as its only input.
            Assert.All(_Session.Calls, call => Assert.Equal(new object[] { DeviceId }, call.Item3));
            Assert.All(_Session.Calls, call => Assert.Equal("GetDeviceCommunicationStatus", call.Item1));
        }

        [Fact]
        public void GetPortStatus_OnAServerWithoutThePortStatusMethod_FailsWithTheMethodsStatus()
        {
            // The scripted server has no GetSerialPortsStatus: the call's service succeeds, the method call fails.
            StatusCode status = _Connection.GetPortStatus(out PortStatusList portStatusList);

            // The method's failure comes back as the overall status, and the list is empty rather
            // than null.
            Assert.True(status == StatusCodes.BadMethodInvalid);
            Assert.Empty(portStatusList);
        }
    }
}
