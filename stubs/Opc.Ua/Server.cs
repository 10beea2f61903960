// Stand-in for the OPC UA .NET stack (no registry serves it): the server classes this program derives from. The stand-in
// runs a server's start-up, address space and node managers in the process; it opens no endpoint.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Server
{
    /// <summary>
    /// StandardServer.Start builds a ServerInternalData from the message context that
    /// OnServerStarting creates, so a derived OnServerStarting must call the base first; otherwise
    /// that context is null and start-up fails. CreateMasterNodeManager then passes the node
    /// managers to a MasterNodeManager, and its Startup has each manager load its predefined nodes.
    /// Read, Write and Call on a CustomNodeManager handle only the entries whose node id is in its
    /// namespaces and that are not yet marked Processed.
    /// </summary>
    public enum RequestType { Call, ActivateSession, CloseSession }

    public class OperationContext : IOperationContext
    {
        /// <summary>
        /// requestType is ignored here, unlike the library's OperationContext, which keeps it as
        /// its RequestType.
        /// </summary>
        public OperationContext(RequestHeader requestHeader, RequestType requestType)
        {
            SessionId = requestHeader == null ? null : requestHeader.AuthenticationToken;
        }

        public NodeId SessionId { get; private set; }
    }

    public interface IServerInternal
    {
        NamespaceTable NamespaceUris { get; }
        ServerSystemContext DefaultSystemContext { get; }
        MasterNodeManager NodeManager { get; }
    }

    public class ServerSystemContext : SystemContext
    {
        public ServerSystemContext(IServerInternal server) { NamespaceUris = server.NamespaceUris; }

        public ServerSystemContext Copy() { return (ServerSystemContext)MemberwiseClone(); }

        public ServerSystemContext Copy(OperationContext context)
        {
            ServerSystemContext copy = Copy();
            copy.SessionId = context == null ? null : context.SessionId;
            return copy;
        }
    }

    internal class ServerInternalData : IServerInternal
    {
        public ServerInternalData(ServiceMessageContext messageContext)
        {
            NamespaceUris = messageContext.NamespaceUris;
            DefaultSystemContext = new ServerSystemContext(this);
        }

        public NamespaceTable NamespaceUris { get; private set; }
        public ServerSystemContext DefaultSystemContext { get; private set; }
        public MasterNodeManager NodeManager { get; set; }
    }

    public interface INodeManager
    {
        IEnumerable<string> NamespaceUris { get; }
        void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences);
        void DeleteAddressSpace();
        void Read(OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, IList<DataValue> values, IList<ServiceResult> errors);
        void Write(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors);
        void Call(OperationContext context, IList<CallMethodRequest> methodsToCall, IList<CallMethodResult> results, IList<ServiceResult> errors);
    }

    /// <summary>A node manager for the namespaces it names, holding the predefined nodes it loads.</summary>
    public class CustomNodeManager : INodeManager, INodeIdFactory
    {
        private readonly object m_lock = new object();
        private readonly NodeIdDictionary<NodeState> m_predefinedNodes = new NodeIdDictionary<NodeState>();
        private readonly ServerSystemContext m_systemContext;
        private IEnumerable<string> m_namespaceUris = new string[0];
        private ushort[] m_namespaceIndexes = new ushort[0];

        protected CustomNodeManager(IServerInternal server)
        {
            Server = server;
            m_systemContext = server.DefaultSystemContext.Copy();
            m_systemContext.NodeIdFactory = this;
        }

        public IServerInternal Server { get; private set; }
        public ServerSystemContext SystemContext { get { return m_systemContext; } }
        public object Lock { get { return m_lock; } }

        /// <summary>Setting the URIs adds them to the server's namespace table.</summary>
        public IEnumerable<string> NamespaceUris
        {
            get { return m_namespaceUris; }
            protected set
            {
                m_namespaceUris = value.ToList();
                m_namespaceIndexes = m_namespaceUris.Select(uri => Server.NamespaceUris.GetIndexOrAppend(uri)).ToArray();
            }
        }

        protected bool IsNodeIdInNamespace(NodeId nodeId)
        {
            return !NodeId.IsNull(nodeId) && m_namespaceIndexes.Contains(nodeId.NamespaceIndex);
        }

        public virtual NodeId New(ISystemContext context, NodeState node) { return node.NodeId; }

        public virtual void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            lock (Lock)
            {
                foreach (NodeState node in LoadPredefinedNodes(SystemContext))
                {
                    AddPredefinedNode(SystemContext, node);
                }
            }
        }

        public virtual void DeleteAddressSpace()
        {
            lock (Lock) { m_predefinedNodes.Clear(); }
        }

        protected virtual NodeStateCollection LoadPredefinedNodes(ISystemContext context) { return new NodeStateCollection(); }

        /// <summary>Lets the sub-class put an active node in the place of the loaded one, then does the same for its children.</summary>
        protected virtual void AddPredefinedNode(ISystemContext context, NodeState node)
        {
            NodeState activeNode = AddBehaviourToPredefinedNode(context, node);
            m_predefinedNodes[activeNode.NodeId] = activeNode;

            List<BaseInstanceState> children = new List<BaseInstanceState>();
            activeNode.GetChildren(context, children);
            foreach (BaseInstanceState child in children)
            {
                AddPredefinedNode(context, child);
            }
        }

        protected virtual NodeState AddBehaviourToPredefinedNode(ISystemContext context, NodeState predefinedNode) { return predefinedNode; }

        protected virtual object GetManagerHandle(ISystemContext context, NodeId nodeId, IDictionary<NodeId, NodeState> cache)
        {
            lock (Lock)
            {
                if (!IsNodeIdInNamespace(nodeId)) return null;
                NodeState node;
                return m_predefinedNodes.TryGetValue(nodeId, out node) ? node : null;
            }
        }

        /// <summary>
        /// maxAge is ignored, and every value is read from the node itself.
        /// </summary>
        public virtual void Read(OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, IList<DataValue> values, IList<ServiceResult> errors)
        {
            ServerSystemContext systemContext = SystemContext.Copy(context);
            for (int ii = 0; ii < nodesToRead.Count; ii++)
            {
                NodeState node = nodesToRead[ii].Processed ? null : GetManagerHandle(systemContext, nodesToRead[ii].NodeId, null) as NodeState;
                if (node == null) continue;
                nodesToRead[ii].Processed = true;
                values[ii] = new DataValue();
                errors[ii] = node.ReadAttribute(systemContext, nodesToRead[ii].AttributeId, nodesToRead[ii].ParsedIndexRange, nodesToRead[ii].DataEncoding, values[ii]);
            }
        }

        public virtual void Write(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors)
        {
            ServerSystemContext systemContext = SystemContext.Copy(context);
            for (int ii = 0; ii < nodesToWrite.Count; ii++)
            {
                NodeState node = nodesToWrite[ii].Processed ? null : GetManagerHandle(systemContext, nodesToWrite[ii].NodeId, null) as NodeState;
                if (node == null) continue;
                nodesToWrite[ii].Processed = true;
                errors[ii] = node.WriteAttribute(systemContext, nodesToWrite[ii].AttributeId, nodesToWrite[ii].ParsedIndexRange, nodesToWrite[ii].Value);
            }
        }

        /// <summary>Finds the object of each request in this manager and the method among the object's children.</summary>
        public virtual void Call(OperationContext context, IList<CallMethodRequest> methodsToCall, IList<CallMethodResult> results, IList<ServiceResult> errors)
        {
            ServerSystemContext systemContext = SystemContext.Copy(context);
            for (int ii = 0; ii < methodsToCall.Count; ii++)
            {
                CallMethodRequest request = methodsToCall[ii];
                NodeState source = request.Processed ? null : GetManagerHandle(systemContext, request.ObjectId, null) as NodeState;
                if (source == null) continue;
                request.Processed = true;

                List<BaseInstanceState> children = new List<BaseInstanceState>();
                source.GetChildren(systemContext, children);
                MethodState method = children.OfType<MethodState>().FirstOrDefault(m => m.NodeId == request.MethodId);
                results[ii] = new CallMethodResult();
                if (method == null)
                {
                    results[ii].StatusCode = StatusCodes.BadMethodInvalid;
                    errors[ii] = new ServiceResult(StatusCodes.BadMethodInvalid);
                    continue;
                }
                errors[ii] = Call(systemContext, request, source, method, results[ii]);
            }
        }

        protected virtual ServiceResult Call(ISystemContext context, CallMethodRequest methodToCall, NodeState source, MethodState method, CallMethodResult result)
        {
            List<ServiceResult> argumentErrors = new List<ServiceResult>();
            VariantCollection outputArguments = new VariantCollection();
            // argumentErrors are collected but then dropped, so the result carries no per-argument
            // results, which the library returns in InputArgumentResults.
            ServiceResult error = method.Call(context, methodToCall.ObjectId, methodToCall.InputArguments, argumentErrors, outputArguments);
            result.StatusCode = error == null ? StatusCodes.Good : error.StatusCode;
            result.OutputArguments = outputArguments;
            return error ?? ServiceResult.Good;
        }
    }

    /// <summary>Holds the node managers and builds their address space at start-up.</summary>
    public class MasterNodeManager
    {
        private readonly List<INodeManager> m_nodeManagers;

        public MasterNodeManager(IServerInternal server, ApplicationConfiguration configuration, string dynamicNamespaceUri, params INodeManager[] additionalManagers)
        {
            // configuration and dynamicNamespaceUri are ignored, and only the given managers are
            // kept. The library's master node manager also adds its own core node manager, so no
            // standard nodes exist here.
            m_nodeManagers = new List<INodeManager>(additionalManagers ?? new INodeManager[0]);
        }

        public IList<INodeManager> NodeManagers { get { return m_nodeManagers; } }

        public virtual void Startup()
        {
            Dictionary<NodeId, IList<IReference>> externalReferences = new Dictionary<NodeId, IList<IReference>>();
            foreach (INodeManager nodeManager in m_nodeManagers) nodeManager.CreateAddressSpace(externalReferences);
        }

        public virtual void Shutdown()
        {
            foreach (INodeManager nodeManager in m_nodeManagers) nodeManager.DeleteAddressSpace();
        }
    }

    public class ServerProperties
    {
        public StringCollection DatatypeAssemblies { get; private set; } = new StringCollection();
    }

    /// <summary>
    /// The server: Start runs OnServerStarting, builds the node managers and their address space and runs
    /// OnServerStarted. Sessions are named by the request header's authentication token.
    /// </summary>
    public class StandardServer
    {
        public ServiceMessageContext MessageContext { get; private set; }
        public ServerProperties ServerProperties { get; private set; }
        public IServerInternal CurrentInstance { get; private set; }

        public void Start(ApplicationConfiguration configuration)
        {
            OnServerStarting(configuration);
            ServerInternalData server = new ServerInternalData(MessageContext);
            server.NodeManager = CreateMasterNodeManager(server, configuration);
            server.NodeManager.Startup();
            CurrentInstance = server;
            OnServerStarted(server);
        }

        public void Stop()
        {
            OnServerStopping();
            if (CurrentInstance != null) CurrentInstance.NodeManager.Shutdown();
            CurrentInstance = null;
        }

        protected virtual void OnServerStarting(ApplicationConfiguration configuration)
        {
            MessageContext = new ServiceMessageContext();
            MessageContext.NamespaceUris.Append(configuration.ApplicationUri ?? "urn:" + Environment.MachineName + ":" + GetType().Name);
            ServerProperties = LoadServerProperties();
        }

        protected virtual void OnServerStarted(IServerInternal server) { }

        protected virtual void OnServerStopping() { }

        protected virtual MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            return new MasterNodeManager(server, configuration, null);
        }

        protected virtual ServerProperties LoadServerProperties() { return new ServerProperties(); }

        protected virtual OperationContext ValidateRequest(RequestHeader requestHeader, RequestType requestType)
        {
            // Only a missing header is refused. No session is looked up, so any
            // AuthenticationToken passes, even a null one, whereas the library rejects a token
            // that names no active session.
            if (requestHeader == null) throw new ServiceResultException(StatusCodes.BadRequestHeaderInvalid);
            return new OperationContext(requestHeader, requestType);
        }

        public virtual ResponseHeader ActivateSession(RequestHeader requestHeader, SignatureData clientSignature,
            SignedSoftwareCertificateCollection clientSoftwareCertificates, StringCollection localeIds, ExtensionObject userIdentityToken,
            SignatureData userTokenSignature, out byte[] serverNonce, out StatusCodeCollection certificateResults,
            out DiagnosticInfoCollection certificateDiagnosticInfos)
        {
            ValidateRequest(requestHeader, RequestType.ActivateSession);
            // The nonce is empty here, whereas the library answers with a fresh random one.
            serverNonce = new byte[0];
            certificateResults = new StatusCodeCollection();
            certificateDiagnosticInfos = new DiagnosticInfoCollection();
            return new ResponseHeader { ServiceResult = StatusCodes.Good, Timestamp = DateTime.UtcNow };
        }

        public virtual ResponseHeader CloseSession(RequestHeader requestHeader, bool deleteSubscriptions)
        {
            // deleteSubscriptions is ignored and no session is closed; the call only checks that a
            // header is given.
            ValidateRequest(requestHeader, RequestType.CloseSession);
            return new ResponseHeader { ServiceResult = StatusCodes.Good, Timestamp = DateTime.UtcNow };
        }
    }
}
