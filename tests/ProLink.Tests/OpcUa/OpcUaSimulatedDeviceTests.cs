/*
 * Runs a full device connect through the server's own method calls, then reads two items of the
 * device it publishes. The constructor starts a GalravioServer on one base address and takes its
 * single SystemNodeManager. Call sends one method call to object 140 in namespace 2 and returns
 * the call's first output. ConnectDevice finishes on another thread, so the test polls twice:
 * first until the connection is no longer in progress, then until the device node appears in the
 * node manager's cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Opc.Ua;
using Opc.Ua.Server;
using ProLink.Core;
using ProLink.OpcUa.Server;
using ProLink.StringProvider;
using Xunit;
using OperationContext = Opc.Ua.Server.OperationContext;

namespace ProLink.Tests.OpcUa
{
    /// <summary>
    /// A client's connect through the server's Network methods: InitializeConnect takes the simulation screen's
    /// connection string, ChannelFactory hands out the galravio.simulation connector, ConnectDevice connects it on a
    /// thread and the connector's IDeviceSetup callback publishes the device under Devices. Needs ProLink.DA.Simulation.
    /// </summary>
    public class OpcUaSimulatedDeviceTests
    {
        /// <summary>
        /// The same properties the simulation screen sets, already joined into one string; the last
        /// three parts set the type code, version and address that the simulated device's id is
        /// built from.
        /// </summary>
        private const string Connection = "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;" +
            "PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;EnableGasStdVolCalcs=False;Tag_Str8=FT-101;";

        private readonly GalravioServer _Server = new GalravioServer();
        private readonly SystemNodeManager _NodeManager;
        /// <summary>
        /// Every Call and Read uses this one context, so all requests carry the same authentication
        /// token.
        /// </summary>
        private readonly OperationContext _Context = new OperationContext(new RequestHeader { AuthenticationToken = new NodeId("session-1", 0) }, RequestType.Call);

        public OpcUaSimulatedDeviceTests()
        {
            var resourceProvider = new ResourceProvider();
            resourceProvider.SetCurrentUICulture("en-US");
            // DeviceIdentity reads its strings through this static provider, so it is set before
            // the server starts and before any identity is built.
            DeviceIdentity.stringProvider = resourceProvider;

            var configuration = new ApplicationConfiguration();
            configuration.ServerConfiguration.BaseAddresses.Add("opc.tcp://127.0.0.1:48010/ProLink");
            _Server.Start(configuration);
            // Single throws unless the server has exactly one node manager, so the test fails here
            // if that ever changes.
            _NodeManager = (SystemNodeManager)_Server.CurrentInstance.NodeManager.NodeManagers.Single();
        }

        private object Call(uint methodId, object input)
        {
            var results = new CallMethodResult[1];
            var request = new CallMethodRequest { ObjectId = new NodeId(140u, 2), MethodId = new NodeId(methodId, 2) };
            request.InputArguments.Add(new Variant(input));
            _NodeManager.Call(_Context, new[] { request }, results, new ServiceResult[1]);
            // A method with no outputs gives null here, which is why the result of ConnectDevice
            // is not used.
            return results[0].OutputArguments.Select(output => output.Value).FirstOrDefault();
        }

        [Fact]
        public void ConnectDevice_PublishesTheSimulatedDeviceAndReadsItsItems()
        {
            var connectionId = (Uuid)Call(141, Connection);             // InitializeConnect
            Call(144, connectionId);                                    // ConnectDevice
            // Waits at most 200 × 50 ms, or 10 seconds; if the connection is still in progress by
            // then, the IsDeviceConnected check below fails the test.
            for (int ii = 0; ii < 200 && (bool)Call(155, connectionId); ii++) Thread.Sleep(50); // IsConnectionInProgress
            Assert.True((bool)Call(158, connectionId));                 // IsDeviceConnected
            var deviceId = (string)Call(149, connectionId);             // GetConnectedDeviceId

            NodeState device = null;
            // The node is added by the connector's callback, so it can appear after the connection
            // already reports done; this waits up to 5 seconds, and if the node never appears,
            // device stays null and the line below throws.
            for (int ii = 0; ii < 100 && !_NodeManager.Cache.TryGetValue(new NodeId(deviceId, 2), out device); ii++) Thread.Sleep(50);
            Assert.Equal("Devices", ((BaseInstanceState)device).Parent.BrowseName.Name);

            var items = new List<BaseInstanceState>();
            // Fills items with the device's children, and the read below finds its two items among
            // them by browse name.
            device.GetChildren(null, items);
            var values = new DataValue[2];
            _NodeManager.Read(_Context, 0, new[] { "MassFlowRate", "Density" }
                .Select(name => new ReadValueId { NodeId = items.Single(item => item.BrowseName.Name == name).NodeId, AttributeId = Attributes.Value })
                .ToList(), values, new ServiceResult[2]);
            // The simulator's first mass flow step and its fixed density, the same values the
            // simulation tests read directly.
            Assert.Equal(new object[] { 50f, 0.9982f }, values.Select(value => value.Value).ToArray());
        }
    }
}
