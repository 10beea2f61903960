/*
 * Starts a GalravioServer on a fixed local endpoint for each test and gets its single
 * SystemNodeManager. The tests publish a TestDeviceDataSource under Devices with
 * SetupDeviceAddressSpace, once per session. They then call the node manager's Read, Write and
 * Call directly, with an OperationContext whose authentication token stands for the session.
 * Device reads are checked through the device's recorded Batches, and writes through its Values.
 * Dispose stops the server and deletes the temp folder that the device was given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Server;
using ProLink.OpcUa.Server;
using Xunit;

namespace ProLink.Tests.OpcUa
{
    /// <summary>
    /// The server started as the stand-in stack starts it (OnServerStarting, node managers, predefined nodes from
    /// ConfigFiles/Server/Model) with a device set up the way a connector's IDeviceSetup callback does it.
    /// </summary>
    public class OpcUaServerTests : IDisposable
    {
        private const string DeviceId = "SIM-1";
        /// <summary>
        /// The Network object in namespace 2; every Call below is made on this object.
        /// </summary>
        private static readonly NodeId NetworkId = new NodeId(140u, 2);
        /// <summary>
        /// Two tokens, so the same device can be set up by two different sessions.
        /// </summary>
        private static readonly NodeId FirstSession = new NodeId("session-1", 0);
        private static readonly NodeId SecondSession = new NodeId("session-2", 0);

        /// <summary>
        /// A new folder for each test instance, deleted with its contents in Dispose.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "prolink-opcua-" + Guid.NewGuid().ToString("N"));
        private readonly GalravioServer _Server = new GalravioServer();
        private readonly SystemNodeManager _NodeManager;
        private readonly TestDeviceDataSource _Device;

        public OpcUaServerTests()
        {
            Directory.CreateDirectory(_Folder);
            _Device = new TestDeviceDataSource(DeviceId, _Folder);

            var configuration = new ApplicationConfiguration { ApplicationUri = "urn:localhost:ProLink" };
            configuration.ServerConfiguration.BaseAddresses.Add("opc.tcp://127.0.0.1:48010/ProLink");
            _Server.Start(configuration);
            // Single fails unless the started server has exactly one node manager.
            _NodeManager = (SystemNodeManager)_Server.CurrentInstance.NodeManager.NodeManagers.Single();
        }

        public void Dispose()
        {
            _Server.Stop();
            Directory.Delete(_Folder, true);
        }

        private static OperationContext Context(NodeId session)
        {
            // Only the authentication token is set, and it is what tells the sessions apart.
            return new OperationContext(new RequestHeader { AuthenticationToken = session }, RequestType.Call);
        }

        private OpcUaServerDeviceState DeviceNode()
        {
            NodeState node;
            // Looks up the device node by its id in namespace 2; returns null once the device has
            // been removed.
            return _NodeManager.Cache.TryGetValue(new NodeId(DeviceId, 2), out node) ? (OpcUaServerDeviceState)node : null;
        }

        private BaseDataVariableState Item(string name)
        {
            var children = new List<BaseInstanceState>();
            DeviceNode().GetChildren(null, children);
            // Single fails if the device has no child variable of that browse name, or more than
            // one.
            return children.OfType<BaseDataVariableState>().Single(c => c.BrowseName.Name == name);
        }

        /// <summary>
        /// Calls a Network method by its numeric id with one input. The errors array is not
        /// checked, and the method's result is returned.
        /// </summary>
        private CallMethodResult Call(NodeId session, uint methodId, object input)
        {
            var results = new CallMethodResult[1];
            var errors = new ServiceResult[1];
            var request = new CallMethodRequest { ObjectId = NetworkId, MethodId = new NodeId(methodId, 2) };
            request.InputArguments.Add(new Variant(input));
            _NodeManager.Call(Context(session), new[] { request }, results, errors);
            return results[0];
        }

        [Fact]
        public void SetupDeviceAddressSpace_PublishesTheItemsUnderDevices_ServesReadsWritesAndNetworkMethods()
        {
            _Server.SetupDeviceAddressSpace(FirstSession, _Device);

            Assert.Equal("Devices", DeviceNode().Parent.BrowseName.Name);
            Assert.Equal(AccessLevels.CurrentRead, Item("MassFlow").AccessLevel);
            Assert.Equal(DataTypeIds.Float, Item("MassFlow").DataType);
            Assert.Equal(AccessLevels.CurrentReadOrWrite, Item("Tag").AccessLevel);
            Assert.Equal(DataTypeIds.String, Item("Tag").DataType);

            var nodesToRead = new[] { Item("MassFlow"), Item("Tag") }
                .Select(item => new ReadValueId { NodeId = item.NodeId, AttributeId = Attributes.Value }).ToList();
            var values = new DataValue[2];
            var readErrors = new ServiceResult[2];
            _NodeManager.Read(Context(FirstSession), 0, nodesToRead, values, readErrors);
            Assert.Equal(new object[] { 12.5f, "FT-101" }, values.Select(v => v.Value).ToArray());
            Assert.Equal(new[] { "MassFlow", "Tag" }, _Device.Batches.Single());

            var writeErrors = new ServiceResult[1];
            // A write to a read-write item reaches the device, which then holds the new value.
            _NodeManager.Write(Context(FirstSession), new[] { new WriteValue { NodeId = Item("Tag").NodeId, AttributeId = Attributes.Value, Value = new DataValue { Value = "FT-202" } } }, writeErrors);
            Assert.Equal(StatusCodes.Good, writeErrors[0].StatusCode.Code);
            Assert.Equal("FT-202", _Device.Values["Tag"]);

            _Device.SetCommunicationStatus(3);
            // Method 212 returns the status last given through SetCommunicationStatus for the
            // device id passed in.
            Assert.Equal(3, Call(FirstSession, 212, DeviceId).OutputArguments.Single().Value);
        }

        [Fact]
        public void ActivateSession_WithoutLocales_IsGood()
        {
            byte[] nonce;
            StatusCodeCollection certificateResults;
            DiagnosticInfoCollection diagnostics;
            ResponseHeader response = _Server.ActivateSession(new RequestHeader { AuthenticationToken = FirstSession }, new SignatureData(),
                new SignedSoftwareCertificateCollection(), new StringCollection(), new ExtensionObject(), new SignatureData(),
                out nonce, out certificateResults, out diagnostics);
            // An empty locale collection must still give a good service result.
            Assert.Equal(StatusCodes.Good, response.ServiceResult.Code);
        }

        [Fact]
        public void SetupDeviceAddressSpace_UnsignedItemsArePublishedUnsigned()
        {
            _Server.SetupDeviceAddressSpace(FirstSession, _Device);

            // The unsigned types of the device items are kept as UInt16 and UInt32 nodes, not
            // widened to signed types.
            Assert.Equal(DataTypeIds.UInt16, Item("AlarmCode").DataType);
            Assert.Equal(DataTypeIds.UInt32, Item("Totalizer").DataType);
        }

        [Fact]
        public void ReadAndWrite_ItemWithoutValueUnknownNodeAndRefusedWrite_GiveTheirStatus()
        {
            _Server.SetupDeviceAddressSpace(FirstSession, _Device);

            var nodesToRead = new List<ReadValueId>
            {
                new ReadValueId { NodeId = Item("Density").NodeId, AttributeId = Attributes.Value },
                new ReadValueId { NodeId = new NodeId("NoSuchNode", 2), AttributeId = Attributes.Value },
                new ReadValueId { NodeId = Item("Tag").NodeId, AttributeId = Attributes.BrowseName },
            };
            var values = new DataValue[3];
            var errors = new ServiceResult[3];
            _NodeManager.Read(Context(FirstSession), 0, nodesToRead, values, errors);
            // Density has no value on the device, so its read gives BadNoDataAvailable; the
            // unknown node gives BadNodeIdUnknown.
            Assert.Equal(StatusCodes.BadNoDataAvailable, errors[0].StatusCode.Code);
            Assert.Equal(StatusCodes.BadNodeIdUnknown, errors[1].StatusCode.Code);
            Assert.Equal("Tag", ((QualifiedName)values[2].Value).Name);
            // Only Density was fetched from the device; the BrowseName read is answered from the
            // node itself.
            Assert.Equal(new[] { "Density" }, _Device.Batches.Single());

            var writeErrors = new ServiceResult[2];
            _NodeManager.Write(Context(FirstSession), new[]
            {
                new WriteValue { NodeId = Item("Density").NodeId, AttributeId = Attributes.Value, Value = new DataValue { Value = 998.2f } },
                new WriteValue { NodeId = new NodeId("NoSuchNode", 2), AttributeId = Attributes.Value, Value = new DataValue { Value = 1 } },
            }, writeErrors);
            // A Value write to the read-only Density node gives this status, while the unknown
            // node gives BadWriteNotSupported rather than the read's BadNodeIdUnknown.
            Assert.Equal(0x803B0000u, writeErrors[0].StatusCode.Code);
            Assert.Equal(StatusCodes.BadWriteNotSupported, writeErrors[1].StatusCode.Code);
        }

        [Fact]
        public void Disconnect_RemovesTheDeviceOnlyWhenItsLastSessionLeaves()
        {
            _Server.SetupDeviceAddressSpace(FirstSession, _Device);
            // The same device is set up for two sessions, and it stays published until both have
            // called method 172.
            _Server.SetupDeviceAddressSpace(SecondSession, _Device);
            // Keeps the Devices folder, so the test can check it after the device node is gone.
            NodeState devices = DeviceNode().Parent;

            Call(FirstSession, 172, DeviceId);
            Assert.NotNull(DeviceNode());
            Assert.False(_Device.Disconnected);

            // The last session leaving removes the device node from the cache and from Devices,
            // and disconnects the device.
            Call(SecondSession, 172, DeviceId);
            Assert.Null(DeviceNode());
            Assert.True(_Device.Disconnected);
            Assert.Null(devices.FindChild(null, new QualifiedName(DeviceId, 2)));
            // After removal, method 212 returns -1 for the device id.
            Assert.Equal(-1, Call(SecondSession, 212, DeviceId).OutputArguments.Single().Value);
        }
    }
}
