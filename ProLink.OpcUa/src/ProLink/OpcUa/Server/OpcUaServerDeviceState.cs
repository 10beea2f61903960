using System;
using System.Collections.Generic;
using Opc.Ua;
using Opc.Ua.Server;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using log4net;
using StatusCode = Opc.Ua.StatusCode;

namespace ProLink.OpcUa.Server
{
    /// <summary>
    /// A device instance exposed as an object in the server address space.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class OpcUaServerDeviceState : BaseObjectState
    {
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGCAAAEAAAABAB0AAABPcGNVYVNlcnZlckRldmljZVR5cGVJbnN0YW5jZQEBAQABAQEA/////wAAAAA=";
        private Dictionary<string, OpcUaServerDeviceState> m_DeviceMap;
        private IServerInternal _Server;
        private SystemNodeManager _NodeManager;
        private int m_ReferenceCount;
        private ISystemContext _Context;

        #region Constructors, Destructor, Initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUaServerDeviceState"/> class.
        /// </summary>
        /// <param name="context">The system context.</param>
        /// <param name="nodeManager">The node manager instance.</param>
        /// <param name="server">The server instance.</param>
        /// <param name="nddaNodeId">The network instance.</param>
        /// <param name="dataSource">The device's data source.</param>
        /// <param name="deviceDataMap">The device data map.</param>
        public OpcUaServerDeviceState(ISystemContext context, SystemNodeManager nodeManager, IServerInternal server, 
                                      NodeId nddaNodeId, IDataSource dataSource, Dictionary<string, OpcUaServerDeviceState> deviceDataMap) : base(null)
        {
            _NodeManager = nodeManager;
            _Context = context;
            _Server = server;
            m_DeviceMap = deviceDataMap;
            var namespaceUri = "http://tempuri.org/UA/NDDA//Instance";
            this.NodeId = new NodeId(dataSource.Identity.DeviceID, 2);
            this.BrowseName = new QualifiedName(dataSource.Identity.DeviceID, 2);
            var NamespaceUris = new NamespaceTable();
            NamespaceUris.Append(namespaceUri);
            this.DisplayName = new LocalizedText(dataSource.Identity.DeviceID);
            this.EventNotifier = 0;
            this.TypeDefinitionId = GetDefaultTypeDefinitionId(context.NamespaceUris);
            this.OnValidate = ValidateController;
            // add the address space
            Initialize(nddaNodeId, dataSource, m_DeviceMap);
        }
        #endregion

        #region Delegated Methods
        /// <summary>
        /// Connect a client to this device instance 
        /// </summary>
        /// <param name="sessionId">The client session's ID.</param>
        public void Connect(NodeId sessionId)
        {
           m_ReferenceCount++;
           _ClientSessionList.Add(sessionId);
        }
        /// <summary>
        /// Disconnect from the device instance 
        /// The device gets disposed if all clients are disconnected, and not currently reconnecting.
        /// </summary>
        /// <param name="context">The system context.</param>
        public void Disconnect(ISystemContext context)
        {
            Guard.ArgumentNotNull(context, "context");
            //Check if the session is there, so we won't remove a wrong id
            NodeId nodeid =  _ClientSessionList.Find(node => node.Equals(context.SessionId));
      
            if (nodeid == null)
            {
              return;
            }
            
            _ClientSessionList.Remove(nodeid);
            m_ReferenceCount--;
            if (m_ReferenceCount <= 0)
            {
                if (m_DeviceMap.ContainsKey(DataSource.DeviceID))
                {
                    m_DeviceMap.Remove(DataSource.DeviceID);
                }
                // make sure connection to the device is closed if it is the last client disconnecting.
                DataSource.Disconnect();

                if (_NodeManager.Cache.ContainsKey(this.NodeId))
                {
                    _NodeManager.Cache.Remove(this.NodeId);
                }
                _NodeManager.RemoveDevice(this);
            }
        }
        #endregion

        #region Public Properties
        public IDataSource DataSource { get; protected set; }
        #endregion

        #region Private Methods
        private List<NodeId> _ClientSessionList = new List<NodeId>();
        /// <summary>
        /// Mapping from IxleRia type to OPC/UA DA type
        /// </summary>
        private NodeId GetTypeId(string dataType)
        {
            NodeId typeId = null;
            switch (dataType)
            {
                case "Byte": typeId = DataTypeIds.Byte; break;
                case "Bool": typeId = DataTypeIds.Boolean; break;
                case "Float": typeId = DataTypeIds.Float; break;
                case "UInt16": typeId = DataTypeIds.UInt16; break;
                case "UInt32": typeId = DataTypeIds.UInt32; break;
                case "String": typeId = DataTypeIds.String; break;
            }
            
            return typeId;
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(OpcUaServerDeviceState));
        static uint Nodeid = 4000;
        /// <summary>
        /// Initializes the nodes for this instance from the parameters.
        /// </summary>
        /// <param name="rootNodeId">The ID of the connection node that is the parent of this instance node</param>
        /// <param name="dataSource">the data source instance to connect to</param>
        /// <param name="deviceMap">The device data map.</param>
        /// <returns>
        /// <c>Good</c> if initialized; otherwise, <c>Bad</c>.
        /// </returns>
        public StatusCode Initialize(NodeId rootNodeId, IDataSource dataSource, Dictionary<string, OpcUaServerDeviceState> deviceMap)
        {
            Guard.ArgumentNotNull(rootNodeId, "rootNodeId");
            Guard.ArgumentNotNull(dataSource, "dataSource");

            log.Info("Initializing the device nodes in the address space");

            StatusCode res = StatusCodes.Good;
            try
            {
                DataSource = dataSource;
                m_DeviceMap = deviceMap;
                var deviceType = dataSource.Identity.DeviceTypeCode;
                var vendor = dataSource.Identity.VendorCode;
                ushort namespaceIndex = 2;
                var deviceIndex = dataSource.DeviceID;
                var namespaceUri = "http://tempuri.org/UA/NDDA//Instance";
                NamespaceTable namespaceUris = new NamespaceTable();
                namespaceUris.Append(namespaceUri);
            
                //Get the configuration for this device
                var element = dataSource.DeviceConfiguration.GetSection("dataItemSection");
                if (element != null)
                {
                    log.Info("Begin adding " + element.GetElementCount() + " to address space");
                    foreach (var child in element.Children)
                    {
                        var definition = (ElementDefinition)child;
                        var dataItem = definition as DataItemDefinition;
                        if (dataItem == null)
                        {
                            log.Error("Illegal definition for item " + definition.Name + " expected DataItemDefinition");
                        }
                        else
                        {
                            //Create the variable for this device
                            var variableState = new BaseDataVariableState(this);
                            variableState.NodeId = new NodeId(dataItem.Name, 2);
                            variableState.BrowseName = new QualifiedName(dataItem.Name, 2);
                            variableState.Create(_Context,
                                                    new NodeId(Nodeid++, namespaceIndex),
                                                    new QualifiedName(dataItem.Name, 2),
                                                    null,
                                                    false);
                            variableState.UserAccessLevel = AccessLevels.CurrentReadOrWrite;

                            if (dataItem.Access == "Read")
                                variableState.AccessLevel = AccessLevels.CurrentRead;
                            else
                                variableState.AccessLevel = AccessLevels.CurrentReadOrWrite;

                            variableState.ValueRank = ValueRanks.Scalar;
                            variableState.Handle = DataSource;
                            variableState.DataType = GetTypeId(dataItem.DataType);   

                            AddChild(variableState);

                            //Add this variable to the node manager's cache

                            _NodeManager.Cache[variableState.NodeId] = variableState;
                        }
                        
                    }
                }
                log.Info("Nodes are added");
            }
            catch (Exception e)
            {
                log.Error("Could not find configuration file in Controllers.cs", e);
                res = StatusCodes.Bad;
            }

            return res;
        }

        public bool ValidateController(ISystemContext context, NodeState node)
        {
            return true;
        }
        #endregion

        #region Generated Members
        /// <summary>
        /// Initializes the instance with its parent.
        /// </summary>
        public OpcUaServerDeviceState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns the id of the default type definition node for the instance.
        /// </summary>
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris)
        {
            return Opc.Ua.NodeId.Create(1u, "http://tempuri.org/UA/NDDA/", namespaceUris);
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }

        /// <summary>
        /// Initializes the any option children defined for the instance.
        /// </summary>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        #endregion
    }
}
