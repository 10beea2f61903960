/*
 * Builds and serves an OPC UA address space. The node tree is loaded from an XML model file, and
 * one object type is rebound to live method handlers on the GalravioServer. Value reads and writes
 * on nodes whose Handle is an IDataSource are grouped per source and sent to it in batches; other
 * attributes go to the node state itself. While the predefined nodes are processed, the manager
 * records the "System" and "Devices" nodes, and SetupDevice later hangs new device nodes under
 * them. Every lookup goes first through a custom NodeId cache, which holds those device nodes.
 */
using System;
using System.IO;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

using Opc.Ua;
using Opc.Ua.Server;

using ProLink.Core;
using ProLink.Core.Util;
using System.Timers;
using System.Security.AccessControl;

using log4net;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ProLink.OpcUa.Server
{
    /// <summary>
    /// Node manager whose lookups, reads and writes share m_cache and the node references captured
    /// while the predefined nodes are loaded.
    /// </summary>
    public class SystemNodeManager : CustomNodeManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SystemNodeManager));

        /// <summary>
        /// Supplies every OnCall handler attached to the method nodes of the replaced network
        /// object.
        /// </summary>
        private GalravioServer _GalravioServer;

        private IServerInternal _Server;
        /// <summary>
        /// Template context for this manager. Read and Write each copy it per call with the
        /// caller's OperationContext, so this instance is never changed during a request.
        /// </summary>
        private ServerSystemContext _SystemContext;

        /// <summary>
        /// Set only when a predefined node named "System" is processed, and stays null until then.
        /// SetupDevice passes it to each new device state.
        /// </summary>
        private NodeId _SystemNodeId;
        private NodeState _SystemNodeState;

        /// <summary>
        /// Set only when a predefined node named "Devices" is processed. SetupDevice and
        /// RemoveDevice dereference _DevicesNodeState, so they need the address space to be created
        /// first.
        /// </summary>
        private NodeId _DevicesNodeId;
        private NodeState _DevicesNodeState;

        /// <summary>
        /// The context in effect when the System node was processed, kept for building device nodes
        /// outside that callback.
        /// </summary>
        private ISystemContext _Context;

        public SystemNodeManager(GalravioServer galravioServer, IServerInternal server, string systemRoot)
            : base(server)
        {
            _GalravioServer = galravioServer;

            _Server = server;

            // Registering these URIs decides which namespace indexes IsNodeIdInNamespace accepts,
            // and so which node ids this manager answers for in lookups and in type matching.
            List<string> namespaceUris = new List<string>();
            namespaceUris.Add("http://tempuri.org/UA/NDDA/");
            namespaceUris.Add("http://tempuri.org/UA/NDDA//Instance");

            this.NamespaceUris = namespaceUris;

            // Created here because GetManagerHandle consults m_cache before any base lookup, and
            // it may run as soon as the address space exists.
            m_cache = new NodeIdDictionary<NodeState>();

            // make sure the system root directory exists.
            Utils.GetAbsoluteDirectoryPath(systemRoot, true, false, true);

            // create the custom system context.
            ((SystemContext)SystemContext).SystemHandle = new object();

            // copy the server's default system context for this node manager.
            _SystemContext = _Server.DefaultSystemContext.Copy();
            // With NodeIdFactory set to this manager, nodes created through this context get their
            // ids from it. The system handle is cleared so the copy does not carry the server's
            // handle.
            _SystemContext.SystemHandle = null;
            _SystemContext.NodeIdFactory = this;
        }

        /// <summary>
        /// create the address space
        /// </summary>
        public override void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            // Uses the same Lock as GetManagerHandle, so no lookup can see a half-built address
            // space.
            lock (Lock)
            {
                base.CreateAddressSpace(externalReferences);
            }
        }

        /// <summary>
        /// changing system node state
        /// and handlign method calls
        /// </summary>
        protected override NodeState AddBehaviourToPredefinedNode(ISystemContext context, NodeState predefinedNode)
        {
            // if the node is System, get the handles grabbing the system node state and context
            // this is needed to fire the system event
            if (predefinedNode.BrowseName.Name == "System")
            {
                // Captured here because SetupDevice, which runs later, needs the System node id
                // and a context to build device nodes.
                _SystemNodeId = predefinedNode.NodeId;
                _SystemNodeState = predefinedNode;
                _Context = context;
            }

            // The Devices node becomes the parent of every node added by SetupDevice.
            if (predefinedNode.BrowseName.Name == "Devices")
            {
                _DevicesNodeId = predefinedNode.NodeId;
                _DevicesNodeState = predefinedNode;                
            }

            // Only object nodes can be swapped for an active type. Variables, methods and other
            // node classes are returned as they were loaded.
            BaseObjectState passiveNode = predefinedNode as BaseObjectState;
            if (passiveNode == null)
            {
                return predefinedNode;
            }

            NodeId typeId = passiveNode.TypeDefinitionId;
            // Only numeric type-definition ids in this manager's namespaces can match the switch
            // below. A type from any other namespace, or a string or Guid id, leaves the node
            // unchanged.
            if (!IsNodeIdInNamespace(typeId) || typeId.IdType != IdType.Numeric)
            {
                return predefinedNode;
            }

            // The switch has a single case, so only objects of type-definition id 70 are replaced.
            // Every other id takes the default branch and keeps its passive node.
            switch ((uint)typeId.Identifier)
            {
                // overriding the network type method nodes
                case 70:
                {
                    // bind the predefined node
                    NetworkState activeNode = new NetworkState(passiveNode.Parent);
                    // Create copies the passive node's identity and children into the active
                    // NetworkState. This has to come before the OnCall assignments, because those
                    // method children must exist before a handler can be set on them.
                    activeNode.Create(context, passiveNode);

                    // fill node properties
                    activeNode.ConnectDevice.OnCall = _GalravioServer.ConnectDeviceMethodHandler;
                    activeNode.InitializeConnect.OnCall = _GalravioServer.InitializeConnectMethodHandler;
                    activeNode.StopConnection.OnCall = _GalravioServer.StopConnectionMethodHandler;
                    activeNode.GetConnectedDeviceId.OnCall = _GalravioServer.GetConnectedDeviceIdMethodHandler;
                    activeNode.GetConnectedDeviceIdentifier.OnCall = _GalravioServer.GetConnectedDeviceIdentifierMethodHandler;
                    activeNode.IsConnectionInProgress.OnCall = _GalravioServer.IsConnectionInProgressMethodHandler;
                    activeNode.IsDeviceConnected.OnCall = _GalravioServer.IsDeviceConnectedMethodHandler;
                    activeNode.GetErrorList.OnCall = _GalravioServer.GetConnectionErrorListMethodHandler;
                    activeNode.ClearErrorList.OnCall = _GalravioServer.ClearConnectionErrorListMethodHandler;
                    activeNode.GetEstimatedConnectionTime.OnCall = _GalravioServer.GetEstimatedTimeMethodHandler;
                    activeNode.GetConnectionProperties.OnCall = _GalravioServer.GetConnectionPropertiesMethodHandler;
                    activeNode.Disconnect.OnCall = _GalravioServer.DisconnectMethodHandler;

                    // Poll-related methods. Each OnCall delegate runs on the GalravioServer when a
                    // client calls the matching method on this object.
                    activeNode.InitializePoll.OnCall = _GalravioServer.InitializePollMethodHandler;
                    activeNode.PollDevice.OnCall = _GalravioServer.StartPollMethodHandler;
                    activeNode.StopPoll.OnCall = _GalravioServer.StopPollMethodHandler;
                    activeNode.IsPollInProgress.OnCall = _GalravioServer.IsPollInProgressMethodHandler;
                    activeNode.GetPollStatus.OnCall = _GalravioServer.PollStatusMethodHandler;
                    activeNode.GetPollEstimatedTime.OnCall = _GalravioServer.GetpollEstimatedTimeMethodHandler;
                    activeNode.GetPollErrorList.OnCall = _GalravioServer.GetPollErrorListMethodHandler;
                    activeNode.GetPollResult.OnCall = _GalravioServer.PollResultMethodHandler;
                    activeNode.ClearPollErrorList.OnCall = _GalravioServer.ClearPollErrorListMethodHandler;
                    
                    activeNode.GetCurrentPollDevice.OnCall = _GalravioServer.GetCurrentPollDeviceMethodStateMethod;

                    // Status queries for serial ports and device communication, also answered by
                    // the GalravioServer.
                    activeNode.GetSerialPortsStatus.OnCall = _GalravioServer.GetSerialPortsStatus;
                    activeNode.GetDeviceCommunicationStatus.OnCall = _GalravioServer.GetDeviceCommunicationStatusMethod;
                    // replace the node in the parents children.
                    if (passiveNode.Parent != null)
                    {
                        // Swapping the child means that browsing or calling through the parent
                        // reaches the active node. A node with no parent is replaced only through
                        // the return value.
                        passiveNode.Parent.ReplaceChild(context, activeNode);
                    }

                    // return new node.
                    return activeNode;
                }

                // no match; return the original node.
                default:
                {
                    break;
                }
            }

            // Object types in this namespace other than 70 end up here unchanged.
            return predefinedNode;
        }

        /// <summary>
        /// Passes straight through to the base implementation. Here a single method call could be
        /// intercepted before the OnCall handlers run.
        /// </summary>
        protected override ServiceResult Call(
            ISystemContext context,
            CallMethodRequest methodToCall,
            NodeState source,
            MethodState method,
            CallMethodResult result)
        {
            return base.Call(context, methodToCall, source, method, result);
        }

        /// <summary>
        /// Passes the whole batch to the base, which resolves each method node and calls the OnCall
        /// handler set in AddBehaviourToPredefinedNode.
        /// </summary>
        public override void Call(
            Opc.Ua.Server.OperationContext context,
            IList<CallMethodRequest> methodsToCall,
            IList<CallMethodResult> results,
            IList<ServiceResult> errors)
        {
            base.Call(context, methodsToCall, results, errors);
        }

        /// <summary>
        /// Read variant that uses the out-parameter Read overload of IDataSource and matches
        /// results to requests by item name instead of by position. Two nodes of the same data
        /// source with the same browse name would therefore both receive the single result stored
        /// under that name.
        /// </summary>
        public void Read2(Opc.Ua.Server.OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, IList<DataValue> values, IList<ServiceResult> errors)
        {
            // create the system context.
            ServerSystemContext systemContext = _SystemContext.Copy(context);

            // save map of handles so any 'copied' handles can be restored later.
            IDictionary<NodeId, NodeState> cache = new NodeIdDictionary<NodeState>();

            // Group the data items by IDataSource.                       
            Dictionary<IDataSource, List<ReadWriteOperationState>> dataSourceToItemListMap = new Dictionary<IDataSource, List<ReadWriteOperationState>>();

            for (int ii = 0; ii < nodesToRead.Count; ii++)
            {
                ReadValueId nodeToRead = nodesToRead[ii];

                // Requests already marked Processed belong to another node manager or were handled
                // earlier in this service call, so their slots are left alone.
                if (nodeToRead.Processed)
                {
                    continue;
                }

                nodeToRead.Processed = true;
                // Each slot first gets a null value with Good status, so any path that adds
                // nothing more still returns a filled DataValue.
                values[ii] = new DataValue() { Value = null, ServerTimestamp = DateTime.UtcNow, SourceTimestamp = DateTime.UtcNow };
                errors[ii] = new ServiceResult(StatusCodes.Good);

                // check if the node id is cached. the manager handle is the handle specified when the node.
                // was attached to this node manager.
                NodeState node = GetManagerHandle(systemContext, nodeToRead.NodeId, cache) as NodeState;

                // check the node exists.
                if (node == null)
                {
                    values[ii].StatusCode = StatusCodes.BadNodeIdUnknown;
                    errors[ii] = new ServiceResult(StatusCodes.BadNodeIdUnknown);
                    continue;
                }

                IDataSource dataSource = node.Handle as IDataSource;

                // Read non-value attributes right away.
                if (dataSource == null || nodeToRead.AttributeId != Attributes.Value)
                {
                    // Attributes other than Value, and nodes without a data source, are answered
                    // from the in-memory node state at once, without batching.
                    errors[ii] = node.ReadAttribute(systemContext, nodeToRead.AttributeId, nodeToRead.ParsedIndexRange, nodeToRead.DataEncoding, values[ii]);
                    continue;
                }

                // Register the operation.
                List<ReadWriteOperationState> items = null;

                // Requests are grouped by data-source instance, so each source gets one Read call
                // however many of its nodes were asked for.
                if (dataSourceToItemListMap.ContainsKey(dataSource))
                {
                    items = dataSourceToItemListMap[dataSource];
                }
                else
                {
                    items = new List<ReadWriteOperationState>();
                    dataSourceToItemListMap[dataSource] = items;
                }

                ReadWriteOperationState item = new ReadWriteOperationState();

                // Index keeps the request position, so the batched result can be written back to
                // the right slot in values and errors.
                item.Index = ii;
                item.Source = node;
                item.Name = node.BrowseName.Name;

                items.Add(item);
            }

            // Invoke the each data source and allow it to batch the items together.
            // Execute the operations all of the DAs together.
            foreach (KeyValuePair<IDataSource, List<ReadWriteOperationState>> operationsPerDataSource in dataSourceToItemListMap)
            {
                // Get the data source.
                IDataSource dataSource = operationsPerDataSource.Key;

                // Get the items.
                List<ReadWriteOperationState> items = operationsPerDataSource.Value;

                // Gather all of the items for this Da
                ItemCollection dataItems = new ItemCollection();

                foreach (ReadWriteOperationState item in items)
                {
                    // The data source sees only browse names. The node's NodeId never reaches it,
                    // so names must be unique within one source.
                    Item itemReference = new Item(new ItemIdentifier(item.Source.BrowseName.Name));
                    dataItems.Add(itemReference);
                }

                // Send the reads for the whole group.
                ItemValueResultCollection itemValues = null;


                ProLink.Core.DiagnosticInfoCollection diagnosticInfoList = null;

                // The source creates the result collection itself and returns it through the out
                // parameter.
                dataSource.Read(new ProLink.Core.OperationContext(), dataItems, out itemValues, out diagnosticInfoList);

                // If the source returns null or an empty collection, every item in the group keeps
                // its pre-set null value and Good status.
                if (itemValues != null && itemValues.Count > 0)
                {
                    // process the returned item values.
                    foreach (ReadWriteOperationState item in items)
                    {
                        DataValue value = values[item.Index]; // get the value we update.
                        value.ServerTimestamp = DateTime.UtcNow;
                        value.SourceTimestamp = DateTime.UtcNow;

                        // A name missing from the returned collection is reported as
                        // BadNoDataAvailable, both in the DataValue and in errors.
                        if (!itemValues.Contains(item.Name))
                        {
                            value.StatusCode = StatusCodes.BadNoDataAvailable;
                            errors[item.Index] = new ServiceResult(StatusCodes.BadNoDataAvailable);
                            
                            continue;
                        }
                        
                        ItemValueResult valueResult = itemValues[item.Name];

                        // Verify if datasource is supporting the requested item read.                        			
                        if (valueResult == null)
                        {
                            value.StatusCode = StatusCodes.BadNoDataAvailable;
                            errors[item.Index] = new ServiceResult(StatusCodes.BadNoDataAvailable);                           
                            continue;
                        }

                        // A result without a value passes the source's own status code through to
                        // the client, in both the DataValue and the error slot.
                        if (valueResult!= null && valueResult.Value == null)
                        {
                            value.StatusCode = valueResult.StatusCode.Code;
                            errors[item.Index] = new ServiceResult(valueResult.StatusCode.Code);                            
                            continue;
                        }                        

                        // The status of a successful read still comes from the source, so a value
                        // that carries a bad status reaches the client unchanged.
                        value.Value = valueResult.Value;
                        errors[item.Index] = new ServiceResult(valueResult.StatusCode.Code);

                        ProLink.Core.StatusCode.IsError(new ProLink.Core.StatusCode(valueResult.StatusCode.Code));
                    }
                }
            }
        }

        /// <summary>
        /// Reads requested attributes for nodes owned by this manager. Results are matched by
        /// position: the i-th entry the data source writes into itemValues belongs to the i-th item
        /// of that source's group.
        /// </summary>
        public override void Read(Opc.Ua.Server.OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, IList<DataValue> values, IList<ServiceResult> errors)
        {
            // create the system context.
            ServerSystemContext systemContext = _SystemContext.Copy(context);

            // save map of handles so any 'copied' handles can be restored later.
            IDictionary<NodeId, NodeState> cache = new NodeIdDictionary<NodeState>();

            // Group the data items by IDataSource.                       
            Dictionary<IDataSource, List<ReadWriteOperationState>> dataSourceToItemListMap = new Dictionary<IDataSource, List<ReadWriteOperationState>>();

            for (int ii = 0; ii < nodesToRead.Count; ii++)
            {
                ReadValueId nodeToRead = nodesToRead[ii];

                if (nodeToRead.Processed)
                {
                    continue;
                }

                nodeToRead.Processed = true;
                values[ii] = new DataValue() { Value = null, ServerTimestamp = DateTime.UtcNow, SourceTimestamp = DateTime.UtcNow };
                errors[ii] = new ServiceResult(StatusCodes.Good);

                // check if the node id is cached. the manager handle is the handle specified when the node.
                // was attached to this node manager.
                NodeState node = GetManagerHandle(systemContext, nodeToRead.NodeId, cache) as NodeState;

                // check the node exists.
                if (node == null)
                {
                    values[ii].StatusCode = StatusCodes.BadNodeIdUnknown;
                    errors[ii] = new ServiceResult(StatusCodes.BadNodeIdUnknown);
                    continue;
                }

                // The node's Handle decides the path. A node whose Handle is an IDataSource has
                // its Value fetched live, and any other node is read from its stored state.
                IDataSource dataSource = node.Handle as IDataSource;

                // Read non-value attributes right away.
                if (dataSource == null || nodeToRead.AttributeId != Attributes.Value)
                {
                    errors[ii] = node.ReadAttribute(systemContext, nodeToRead.AttributeId, nodeToRead.ParsedIndexRange, nodeToRead.DataEncoding, values[ii]);
                    continue;
                }

                // Register the operation.
                List<ReadWriteOperationState> items = null;

                // Groups per data-source instance, so each source gets exactly one Read call per
                // service request.
                if (dataSourceToItemListMap.ContainsKey(dataSource))
                {
                    items = dataSourceToItemListMap[dataSource];
                }
                else
                {
                    items = new List<ReadWriteOperationState>();
                    dataSourceToItemListMap[dataSource] = items;
                }

                ReadWriteOperationState item = new ReadWriteOperationState();

                // For example, if requests 4, 1 and 7 all use the same source, they are queued in
                // that order. Results 0, 1 and 2 then go back to values[4], values[1] and
                // values[7].
                item.Index = ii;
                item.Source = node;
                item.Name = node.BrowseName.Name;

                items.Add(item);
            }

            // Invoke the each data source and allow it to batch the items together.
            // Execute the operations all of the DAs together.
            foreach (KeyValuePair<IDataSource, List<ReadWriteOperationState>> operationsPerDataSource in dataSourceToItemListMap)
            {
                // Get the data source.
                IDataSource dataSource = operationsPerDataSource.Key;

                // Get the items.
                List<ReadWriteOperationState> items = operationsPerDataSource.Value;

                // Gather all of the items for this Da
                ItemCollection dataItems = new ItemCollection();

                foreach (ReadWriteOperationState item in items)
                {
                    Item itemReference = new Item(new ItemIdentifier(item.Source.BrowseName.Name));
                    dataItems.Add(itemReference);
                }

                // Send the reads for the whole group.
                ItemValueResult[] itemValues = new ItemValueResult[dataItems.Count];
                ProLink.Core.DiagnosticInfo[] diagnosticInfoList = new ProLink.Core.DiagnosticInfo[dataItems.Count];

                dataSource.Read(new ProLink.Core.OperationContext(), dataItems, itemValues, diagnosticInfoList);

                // process the returned item values.
                int position = 0;
                foreach (ReadWriteOperationState item in items)
                {
                    // position counts through the group in the same order that dataItems was
                    // built, and that shared order is what ties each result to its request.
                    int resultIndex = position++;
                    DataValue value = values[item.Index]; // get the value we update.
                    value.ServerTimestamp = DateTime.UtcNow;
                    value.SourceTimestamp = DateTime.UtcNow;

                    if (itemValues.Length <= resultIndex)
                    {
                        value.StatusCode = StatusCodes.BadNoDataAvailable;
                        errors[item.Index] = new ServiceResult(StatusCodes.BadNoDataAvailable);

                        continue;
                    }

                    // A null slot means the source did not fill in this item, and it is reported
                    // as BadNoDataAvailable.
                    ItemValueResult valueResult = itemValues[resultIndex];                    

                    // Verify if datasource is supporting the requested item read.                        			
                    if (valueResult == null)
                    {
                        value.StatusCode = StatusCodes.BadNoDataAvailable;
                        errors[item.Index] = new ServiceResult(StatusCodes.BadNoDataAvailable);
                        continue;
                    }

                    // When a result has no value, the source's status code is returned in both the
                    // DataValue and errors.
                    if (valueResult != null && valueResult.Value == null)
                    {
                        value.StatusCode = valueResult.StatusCode.Code;
                        errors[item.Index] = new ServiceResult(valueResult.StatusCode.Code);
                        continue;
                    }

                    // On success the value and the source's status code are copied into the slot
                    // that was pre-filled for this request.
                    value.Value = valueResult.Value;
                    errors[item.Index] = new ServiceResult(valueResult.StatusCode.Code);

                    ProLink.Core.StatusCode.IsError(new ProLink.Core.StatusCode(valueResult.StatusCode.Code));
                }
            }
        }

        private uint GetOPCUAStatusCode(ProLink.Core.StatusCode statusCode)
        {
            // Unwraps the ProLink status to its raw code and maps it with the overload below.
            return GetOPCUAStatusCode(statusCode.Code);
        }

        /// <summary>
        /// Maps raw code 0 to Good and any other code to the generic Bad. For example, 5 and
        /// 0x80000000 both become StatusCodes.Bad, so the specific reason is lost.
        /// </summary>
        private uint GetOPCUAStatusCode(uint nddaStatusCode)
        {
            // Good condition
            if (nddaStatusCode == 0)
            {
                return StatusCodes.Good;
            }

            return StatusCodes.Bad;
        }

        private Opc.Ua.DiagnosticInfo GetDiagnosticInfo(ProLink.Core.DiagnosticInfo diagnosticInfo)
        {
            // Copies the ProLink diagnostic fields into an OPC UA DiagnosticInfo. The third
            // constructor argument is fixed at 0.
            return new Opc.Ua.DiagnosticInfo(diagnosticInfo.SymbolicId, diagnosticInfo.NamespaceUri, 0, diagnosticInfo.LocalizedText, diagnosticInfo.AdditionalInfo);
        }

        /// <summary>
        /// Writes Value attributes through each node's IDataSource in one batch per source, and
        /// writes other attributes to the node state. Every request starts out as
        /// BadWriteNotSupported, so unknown nodes and nodes without a source report that code.
        /// </summary>
        public override void Write(Opc.Ua.Server.OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors)
        {
            // create the system context.
            ServerSystemContext systemContext = _SystemContext.Copy(context);

            Dictionary<IDataSource, List<ReadWriteOperationState>> dataSourceToItemListMap = new Dictionary<IDataSource, List<ReadWriteOperationState>>();

            // save map of handles so any 'copied' handles can be restored later.
            IDictionary<NodeId, NodeState> cache = new NodeIdDictionary<NodeState>();

            // index is kept by hand alongside the foreach. Every continue path must increment it,
            // or all later errors would land in the wrong slot.
            int index = 0;

            foreach (WriteValue nodeToWrite in nodesToWrite)
            {
                // Check whether the node to write was already processed.
                if (nodeToWrite.Processed)
                {
                    ++index;
                    continue;
                }

                nodeToWrite.Processed = true;
                // This default stays in place for unknown nodes and for Value writes to nodes
                // without a data source.
                errors[index] = new ServiceResult(StatusCodes.BadWriteNotSupported);

                // check if the node id is cached. the manager handle is the handle specified when the node.
                // was attached to this node manager.
                NodeState node = GetManagerHandle(systemContext, nodeToWrite.NodeId, cache) as NodeState;

                // check the node exists.
                if (node == null)
                {                                        
                    ++index;

                    continue;
                }

                if (nodeToWrite.AttributeId != Attributes.Value)
                {
                    // Non-Value attributes are written to the node state, even when the node has a
                    // data source.
                    errors[index] = node.WriteAttribute(systemContext, nodeToWrite.AttributeId, nodeToWrite.ParsedIndexRange, nodeToWrite.Value);
                    ++index;

                    continue;
                }

                IDataSource dataSource = node.Handle as IDataSource;

                if (dataSource == null)
                {
                    ++index;
                    continue;
                }

                List<ReadWriteOperationState> items = null;

                if (dataSourceToItemListMap.ContainsKey(dataSource))
                {
                    items = dataSourceToItemListMap[dataSource];
                }
                else
                {
                    items = new List<ReadWriteOperationState>();
                    dataSourceToItemListMap[dataSource] = items;
                }

                ReadWriteOperationState item = new ReadWriteOperationState();

                item.Index = index;
                item.Source = node;
                item.Name = node.BrowseName.Name;
                // Only the raw value inside the DataValue is forwarded. The client's status code
                // and timestamps are dropped.
                item.Value = nodeToWrite.Value.Value;

                // The increment happens before Add. Because item is a struct, Add stores a copy,
                // and every field has to be set before that copy is made.
                ++index;
                
                items.Add(item);
            }

            foreach (KeyValuePair<IDataSource, List<ReadWriteOperationState>> operationsPerDataSource in dataSourceToItemListMap)
            {
                // Get the data source.
                IDataSource dataSource = operationsPerDataSource.Key;

                // Get the items.
                List<ReadWriteOperationState> items = operationsPerDataSource.Value;

                // Gather all of the items for this Da
                ItemValueCollection dataItems = new ItemValueCollection();

                foreach (ReadWriteOperationState item in items)
                {
                    // Identifies the target by browse name, as the reads do, with the client's
                    // value attached.
                    ItemValue dataItem = new ItemValue(new ItemIdentifier(item.Name));
                    dataItem.Value = (item.Value);
                    dataItems.Add(dataItem);
                }

                // Send the writes for the whole group.
                ItemResult[] itemResults = new ItemResult[dataItems.Count];
                ProLink.Core.DiagnosticInfo[] diagnosticInfo = new ProLink.Core.DiagnosticInfo[dataItems.Count];

                // One Write call per source. The source fills itemResults in place, in the same
                // order as dataItems.
                dataSource.Write(new ProLink.Core.OperationContext(), dataItems, itemResults, diagnosticInfo);

                // Check the results                
                if (itemResults != null)
                {
                    // process the returned item values.
                    int position = 0;
                    // Results are matched by position in the group, as in Read, so itemResults[k]
                    // belongs to the k-th queued item.
                    foreach (ReadWriteOperationState item in items)
                    {                        
                        int resultIndex = position++;
                        if (itemResults.Length <= resultIndex)
                        {
                            errors[item.Index] = new ServiceResult(StatusCodes.BadWriteNotSupported);
                            
                            continue;
                        }
                        
                        ItemResult result = itemResults[resultIndex];

                        // Verify if datasource is supporting the requested item write.                        			
                        if (result == null)
                        {
                            // A slot the source left null counts as a write it does not support.
                            errors[item.Index] = new ServiceResult(StatusCodes.BadWriteNotSupported);
                            continue;
                        }

                        // Passes the source's status code to the client unchanged.
                        errors[item.Index] = new ServiceResult(result.StatusCode.Code);
                    }
                }
            }
        }        

        protected override NodeStateCollection LoadPredefinedNodes(ISystemContext context)
        {
            NodeStateCollection predefinedNodes = new NodeStateCollection();

            // The model file path is resolved through ProLinkPath. FileMode.Open throws if the
            // file is missing, so the address space cannot be built without it.
            FileStream stream = new FileStream(ProLink.Core.Util.ProLinkPath.GetAbsoultePath("Server/Model/ProLink.OpcUa.Server.PredefinedNodes.xml"), FileMode.Open);
            // The false argument is passed to LoadFromXml as given, and the loaded nodes then go
            // through AddBehaviourToPredefinedNode in the base class.
            predefinedNodes.LoadFromXml(context, stream, false);
            stream.Close();

            return predefinedNodes;
        }

        /// <summary>
        ///  handles with custom node cache
        /// </summary>    
        protected override object GetManagerHandle(ISystemContext context, NodeId nodeId, IDictionary<NodeId, NodeState> cache)
        {            
            // Shares Lock with CreateAddressSpace, so a lookup never runs while the address space
            // is being built.
            lock (Lock)
            {
                // do nothing if node id does not belong to this node manager.
                if (!IsNodeIdInNamespace(nodeId))
                {
                    // Ids from other namespaces return null, which Read treats as BadNodeIdUnknown
                    // and Write leaves as BadWriteNotSupported.
                    return null;
                }

                // check for an existing handle.
                NodeState node = null;

                // m_cache is searched first, so device nodes added by SetupDevice resolve here
                // before the base lookup of predefined nodes.
                if (m_cache.TryGetValue(nodeId, out node))
                {
                    return node;
                }

                return base.GetManagerHandle(context, nodeId, cache);
            }
        }

        /// <summary>
        /// Registers a node and all its descendants depth-first. It uses Add, whereas SetupDevice
        /// uses the indexer.
        /// </summary>
        private void AddNodeHierarchyToCache(ISystemContext context, NodeState root)
        {
            m_cache.Add(root.NodeId, root);

            List<BaseInstanceState> children = new List<BaseInstanceState>();
            root.GetChildren(context, children);

            for (int ii = 0; ii < children.Count; ii++)
            {
                AddNodeHierarchyToCache(context, children[ii]);
            }
        }

        /// <summary>
        /// The mirror of AddNodeHierarchyToCache: it walks the same depth-first tree and removes
        /// each node's id from m_cache.
        /// </summary>
        private void RemoveNodeHierarchyFromCache(ISystemContext context, NodeState root)
        {
            m_cache.Remove(root.NodeId);

            List<BaseInstanceState> children = new List<BaseInstanceState>();
            root.GetChildren(context, children);

            for (int ii = 0; ii < children.Count; ii++)
            {
                RemoveNodeHierarchyFromCache(context, children[ii]);
            }
        }

        /// <summary>
        /// Bookkeeping for one queued read or write. As a value type it is copied into the lists,
        /// so its fields must be set before it is added.
        /// </summary>
        private struct ReadWriteOperationState
        {
            /// <summary>
            /// The node behind the request, whose browse name becomes the item identifier sent to
            /// the data source.
            /// </summary>
            public NodeState Source;
            public string Name;
            /// <summary>
            /// Position of the request in the caller's lists, used to write the result back to the
            /// right slot.
            /// </summary>
            public int Index;
            /// <summary>
            /// Set only by Write, where it holds the raw value to send. Reads leave it null.
            /// </summary>
            public object Value;
        }


        /// <summary>
        /// Exposes the same dictionary GetManagerHandle searches first, so assigning a new one
        /// changes which device nodes lookups find.
        /// </summary>
        public NodeIdDictionary<NodeState> Cache
        {
            get { return m_cache; }
            set { m_cache = value; }
        }

        private NodeIdDictionary<NodeState> m_cache;


        /// <summary>
        /// Needs AddBehaviourToPredefinedNode to have captured the System and Devices nodes, or the
        /// device is built with null references. The new state goes under Devices, and its own id
        /// alone is put in m_cache, so GetManagerHandle finds it without the base lookup.
        /// </summary>
        internal OpcUaServerDeviceState SetupDevice(IDataSource dataSource, Dictionary<string, OpcUaServerDeviceState> deviceDataMap)
        {
            OpcUaServerDeviceState serverDeviceData = new OpcUaServerDeviceState(_Context, this, _Server, _SystemNodeId, dataSource, deviceDataMap);
           
            _DevicesNodeState.AddChild(serverDeviceData);            
            m_cache[serverDeviceData.NodeId] = serverDeviceData;

            return serverDeviceData;
        }

        /// <summary>
        /// Detaches the node from the Devices folder's children.
        /// </summary>
        public void RemoveDevice(BaseInstanceState nodeInstanceState)
        {            
            _DevicesNodeState.RemoveChild(nodeInstanceState);            
        }

    }

    /// <summary>
    /// Holds a moment as UTC plus a target time zone, and converts to local time each time
    /// LocalTime is read.
    /// </summary>
    public struct DateTimeWithZone
    {
        private readonly DateTime utcDateTime;
        private readonly TimeZoneInfo timeZone;
        public DateTimeWithZone(DateTime dateTime, TimeZoneInfo timeZone)
        {
            Guard.ArgumentNotNull(dateTime, "dateTime");
            Guard.ArgumentNotNull(timeZone, "timeZone");

            // ToUniversalTime treats a DateTime of kind Unspecified as local machine time, and
            // returns one of kind Utc unchanged.
            utcDateTime = dateTime.ToUniversalTime();
            this.timeZone = timeZone;
        }

        public DateTime UniversalTime { get { return utcDateTime; } }

        public TimeZoneInfo TimeZone { get { return timeZone; } }

        public DateTime LocalTime
        {
            get
            {
                // For example, 12:00 UTC with a zone at UTC+2 yields 14:00. Daylight-saving rules
                // come from the TimeZoneInfo.
                return TimeZoneInfo.ConvertTime(utcDateTime, timeZone);
            }
        }

    }

    /// <summary>
    /// Has no fields or behaviour beyond a public parameterless constructor.
    /// </summary>
    public class DevicesFolderState
    {
        public DevicesFolderState()
        {            
        }
            
    }
}
