using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;
using Opc.Ua.Server;
using log4net;
using ProLink.Core;
using ProLink.Core.Util;
using DiagnosticInfoCollection = Opc.Ua.DiagnosticInfoCollection;

namespace ProLink.OpcUa.Server
{
	/// <summary>
	/// The server that exposes the ModelDesign nodes.
	/// </summary>
        public class GalravioServer : StandardServer, IDeviceSetup
        {
                /// <summary>
                /// Created in CreateMasterNodeManager; both SetupDeviceAddressSpace overloads call
                /// SetupDevice on it, so they need the master node manager to have been created
                /// first or they hit a null reference.
                /// </summary>
                private SystemNodeManager proLinkNodeManager;
                /// <summary>
                /// Maps each poll id issued by InitializePollMethodHandler to its device finder;
                /// every poll handler reads it inside m_lock.
                /// </summary>
                Dictionary<Uuid, IDeviceFinder> _PollDeviceFinderMap = new Dictionary<Uuid, IDeviceFinder>();
                /// <summary>
                /// Device state per device ID, filled by SetupDeviceAddressSpace and read by
                /// RemoveDevice, CloseSession and the communication-status handler, always under
                /// m_lock; the map itself is also handed to the node manager when a device is set
                /// up.
                /// </summary>
                private Dictionary<string, OpcUaServerDeviceState> m_DeviceDataMap = new Dictionary<string, OpcUaServerDeviceState>();

                /// <summary>
                /// One logger shared by every instance of the server.
                /// </summary>
                private static readonly ILog log = LogManager.GetLogger(typeof(GalravioServer));

                /// <summary>
                /// Guards m_DeviceDataMap and _PollDeviceFinderMap; the connect handlers below use
                /// _DeviceConnectionMap without it.
                /// </summary>
                private object m_lock = new object();
                /// <summary>
                /// Maps each connection id issued by InitializeConnectMethodHandler to the
                /// connector that performs that connection; entries are added there and looked up
                /// by every connect handler.
                /// </summary>
                public Dictionary<Guid, IDataSourceConnector> _DeviceConnectionMap = new Dictionary<Guid, IDataSourceConnector>();
		#region Constructors
		
		/// <summary>
		/// Initializes a instance of the server class.
		/// </summary>
		public GalravioServer()
		{
		}

		#endregion

		#region Server Overrides

		/// <summary>
		/// Handles server creation
		/// </summary>
		protected override void OnServerStarting(ApplicationConfiguration configuration)
		{
                        // Overwrites the first configured base address with the OPCUAServiceUrl
                        // application setting before the base class starts, so the endpoint comes
                        // from the config file; the list needs at least one entry, and a missing
                        // key puts null in its place.
                        configuration.ServerConfiguration.BaseAddresses[0] = ConfigurationSettings.AppSettings["OPCUAServiceUrl"];
                        // The base start has to run before MessageContext is used below.
                        base.OnServerStarting(configuration);

                        // Append the Custom namespaceUri
                        this.MessageContext.NamespaceUris.Append("http://tempuri.org/UA/NDDA/");

                        // Registers every encodeable type in this assembly with the message
                        // factory, so custom structures sent in requests can be decoded.
                        this.MessageContext.Factory.AddEncodeableTypes(Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// Called before the server peforms a controlled shutdown.
		/// </summary>
		protected override void OnServerStopping()
		{
			base.OnServerStopping();
		}

		/// <summary>
		/// Called after the server has started.
		/// </summary>
		protected override void OnServerStarted(IServerInternal server)
		{
			base.OnServerStarted(server);
		}

		/// <summary>
		/// Creates the node managers for the server.
		/// </summary>
		/// <remarks>
		/// This method allows the sub-class create any additional node managers which it uses. The SDK 
		/// always creates a CoreNodeManager which handles the built-in nodes defined by the specification.
		/// Any additional NodeManagers are expected to handle application specific nodes.
		/// </remarks>
		protected override MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
		{
			// Both arguments are checked before any node manager is built, so a null argument
			// fails here rather than inside the SDK.
			Guard.ArgumentNotNull(server, "server");
			Guard.ArgumentNotNull(configuration, "configuration");

			// setup the node managers.
			List<INodeManager> nodeManagers = new List<INodeManager>();

			// create the custom node manager.
                proLinkNodeManager = new SystemNodeManager(this, server, "NDDA");

                // The list holds exactly one custom manager; it receives this server and the NDDA
                // namespace name when created.
                nodeManagers.Add(proLinkNodeManager);

			// create master node manager.
			return new MasterNodeManager(server, configuration, Guid.NewGuid().ToString(), nodeManagers.ToArray());
                }



		/// <summary>
		/// Loads the non-configurable properties for the application.
		/// </summary>
		/// <remarks>
		/// These properties are exposed by the server but cannot be changed by administrators.
		/// </remarks>
		protected override ServerProperties LoadServerProperties()
		{
			// Properties that administrators cannot change.
			ServerProperties properties = new ServerProperties();
                        // Lists this assembly as a datatype assembly so the custom types it
                        // defines are advertised by the server.
                        properties.DatatypeAssemblies.Add(Assembly.GetExecutingAssembly().FullName);
			return properties;
		}
		#endregion // Server Overrides

        #region PortDiscovery Method Handlers

        public int HashSet { get; set; }
        #region Defaultserver method handles
        /// <summary>
        /// Client entry point for disconnecting one device. resultValue is always returned empty
        /// and the result is always Good; the guards run before the try block, so their failures
        /// are not caught here.
        /// </summary>
        public ServiceResult DisconnectMethodHandler(ISystemContext context, MethodState method, NodeId objectId, String deviceID, ref string resultValue)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(method, "method");
            Guard.StringNotNullOrEmpty(deviceID, "deviceID");

            log.Debug("Disconnecting a device  #Deivce ID: " + deviceID);
            resultValue = string.Empty;

            ProLink.Core.OperationContext opContext = new ProLink.Core.OperationContext();
            try
            {
               
                // RemoveDevice only disconnects the device state and leaves it in the map, so a
                // later setup for the same ID reconnects the existing nodes.
                RemoveDevice(context, deviceID);
            }
            catch (Exception ex)
            {
                // Any failure while disconnecting is logged at Info and swallowed, so the client
                // still receives Good.
                log.Info("Error while closing device conenction ", ex);
            }

            return ServiceResult.Good;
        }

        /// <summary>
        /// The four guarded arguments are checked before session activation is delegated to the
        /// base server, and every argument is passed on unchanged.
        /// </summary>
        public override ResponseHeader ActivateSession(
            RequestHeader requestHeader,
            SignatureData clientSignature,
            SignedSoftwareCertificateCollection clientSoftwareCertificates,
            StringCollection localeIds,
            ExtensionObject userIdentityToken,
            SignatureData userTokenSignature,
            out byte[] serverNonce,
            out StatusCodeCollection certificateResults,
            out DiagnosticInfoCollection certificateDiagnosticInfos)
        {
            Guard.ArgumentNotNull(requestHeader, "requestHeader");
            Guard.ArgumentNotNull(clientSignature, "clientSignature");
            // An empty or missing locale list is passed on to the base session activation.
            Guard.ArgumentNotNull(userIdentityToken, "userIdentityToken");
            Guard.ArgumentNotNull(userTokenSignature, "userTokenSignature");
            return base.ActivateSession(requestHeader, clientSignature, clientSoftwareCertificates, localeIds, userIdentityToken, userTokenSignature, out serverNonce, out certificateResults, out certificateDiagnosticInfos);
        }


        public override ResponseHeader CloseSession(
            RequestHeader requestHeader,
            bool deleteSubscriptions)
        {
            // CloseSession is validated and completed by the base server first; only after that
            // are the devices disconnected, and the base response is returned whatever happens to
            // them.
            Guard.ArgumentNotNull(requestHeader, "requestHeader");

            // log call.
            Opc.Ua.Server.OperationContext context = ValidateRequest(requestHeader, RequestType.CloseSession);

            //call base implementation
            ResponseHeader base_response = base.CloseSession(requestHeader, deleteSubscriptions);

            m_DeviceDataMap.GetEnumerator();

            try
            {
               lock (m_lock)
               {
               // The keys are copied to an array and each device is looked up again by key, so the
               // loop does not walk the dictionary's live key collection.
               string[] keys= m_DeviceDataMap.Keys.ToArray();
                foreach (string key in keys)
                {
                    // A fresh SystemContext built from the validated operation context is created
                    // for each device, and that device state's Disconnect receives it.
                    var valcontext = new SystemContext(context);
                    m_DeviceDataMap[key].Disconnect(valcontext);
                }
               }
            }
            catch (Exception ex)
            {
                // A failure while disconnecting is logged at Debug and not rethrown, so the rest
                // of the close is unaffected; one failing device ends the loop for the devices
                // after it.
                log.Debug("Error while closing the connected devices ", ex);
            }
           

            return base_response;
        }

        public ProLink.Core.StatusCode ConnectDevice(Opc.Ua.Server.OperationContext context, string connectionString, out IDevice nddaDevice, out ProLink.Core.DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(connectionString, "connectionString");

            diagnosticInfo = null;
            nddaDevice = null;

            ProLink.Core.StatusCode status = ProLink.Core.StatusCode.Bad;

            log.Debug("ConnectDevice() Connection String : " + connectionString);

            nddaDevice = null;
            return status;
        }

        /// <summary>
        /// Common method that is used to setup the address space for the devices
        /// </summary>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        public ProLink.Core.StatusCode SetupDeviceAddressSpace(IDataSource dataSource)
        {
            // Creates or reuses the address space for a data source under m_lock, in three cases:
            // if Identity.DeviceID is already a key, that state is reconnected and Good returned
            // at once; else if DeviceID is a key, the existing state is reused and the new data
            // source is disconnected; otherwise the node manager builds a new state stored under
            // DeviceID. Example: Identity.DeviceID "X" and DeviceID "Y" create a state under "Y"
            // on the first call; a second call with the same pair finds no "X", finds "Y", and
            // reconnects that state.
            Guard.ArgumentNotNull(dataSource, "dataSource");
            //create address space for the device

            ProLink.Core.StatusCode status = ProLink.Core.StatusCode.Good;

            OpcUaServerDeviceState deviceData = null;
            lock (m_lock)
            {
            if (m_DeviceDataMap.ContainsKey(dataSource.Identity.DeviceID))
            {
                deviceData = m_DeviceDataMap[dataSource.Identity.DeviceID];
                // This overload connects without a session, passing null.
                deviceData.Connect(null);
                return ProLink.Core.StatusCode.Good;
            }

            if (m_DeviceDataMap.ContainsKey(dataSource.DeviceID))
            {
                deviceData = m_DeviceDataMap[dataSource.DeviceID];
                // In this case the existing nodes are kept and the newly supplied data source is
                // disconnected.
                dataSource.Disconnect();
            }
            else
            {
                // The node manager receives the device map itself as well as the data source.
                deviceData = proLinkNodeManager.SetupDevice(dataSource,m_DeviceDataMap);
                m_DeviceDataMap[dataSource.DeviceID] = deviceData;
            }

            deviceData.Connect(null);
            }

            return status;
        }

        /// <summary>
        /// Same three-case logic as the overload above, except that each Connect call receives the
        /// session id, so the device state is tied to that session.
        /// </summary>
        public ProLink.Core.StatusCode SetupDeviceAddressSpace(NodeId sessionId, IDataSource dataSource)
        {
                    Guard.ArgumentNotNull(dataSource, "dataSource");
              //create address space for the device

                    ProLink.Core.StatusCode status = ProLink.Core.StatusCode.Good;

                    OpcUaServerDeviceState deviceData = null;
                    lock (m_lock)
                    {
                    if (m_DeviceDataMap.ContainsKey(dataSource.Identity.DeviceID))
                    {
                        deviceData = m_DeviceDataMap[dataSource.Identity.DeviceID];
                        deviceData.Connect(sessionId);
                        return ProLink.Core.StatusCode.Good;
                    }

                    if (m_DeviceDataMap.ContainsKey(dataSource.DeviceID))
                    {
                        deviceData = m_DeviceDataMap[dataSource.DeviceID];
                        dataSource.Disconnect();
                    }
                    else
                    {
                        deviceData = proLinkNodeManager.SetupDevice(dataSource, m_DeviceDataMap);
                        m_DeviceDataMap[dataSource.DeviceID] = deviceData;
                    }

                    deviceData.Connect(sessionId);
                    }

                    return status;
         }
       

    /// <summary>
    /// Disconnect the device from the server by removing the device and disconnecting from all the 
    /// device sessions
    /// </summary>
    /// <param name="context"></param>
    /// <param name="deviceID"></param>
    /// <returns></returns>
        public ProLink.Core.StatusCode RemoveDevice(ISystemContext context, String deviceID)
        {
            // Disconnects the device state if the ID is known and returns Good either way; the
            // entry stays in m_DeviceDataMap, so the device can be reconnected without rebuilding
            // its nodes.
            Guard.ArgumentNotNull(context, "context");
            Guard.StringNotNullOrEmpty(deviceID, "deviceID");

            ProLink.Core.StatusCode status = ProLink.Core.StatusCode.Good;

            OpcUaServerDeviceState deviceData = null;
            lock (m_lock)
            if (m_DeviceDataMap.ContainsKey(deviceID))
            {
                deviceData = m_DeviceDataMap[deviceID];
                deviceData.Disconnect(context);
            }
            return status;
        }

        /// <summary>
        /// status stays -1 when the ID is unknown, the state is null or it has no data source;
        /// otherwise it is whatever the data source reports. deviceID is not guarded, and a null
        /// key makes the dictionary lookup throw.
        /// </summary>
        public ServiceResult GetDeviceCommunicationStatusMethod(ISystemContext context, MethodState method, NodeId objectId, String deviceID, ref int status)
        {
        status = -1;

            lock (m_lock)
            if (m_DeviceDataMap.ContainsKey(deviceID))
            {
                OpcUaServerDeviceState deviceData = null;
                deviceData = m_DeviceDataMap[deviceID];

                if (deviceData != null && deviceData.DataSource != null)
                {
                    status = deviceData.DataSource.GetCommunicationStatus();
                }
            }

                return ServiceResult.Good;
        }

        /// <summary>
        /// Builds a new PortStatusFinder on each call, collects the status of the ports and returns
        /// it as the XML string produced by PortStatusList.ToXmlString; it touches no shared state,
        /// so it takes no lock.
        /// </summary>
        public ServiceResult GetSerialPortsStatus(ISystemContext context, MethodState method, NodeId objectId, ref String portStatus)
        {
            PortStatusList portStatusList = null;
            PortStatusFinder finder = new PortStatusFinder();

            portStatusList = null;
            finder.GetPortStatus(new ProLink.Core.OperationContext(), out portStatusList, PortStatusFinder._StringProvider);
            portStatus = ProLink.Core.PortStatusList.ToXmlString(portStatusList);

            return ServiceResult.Good;
        }
        #endregion

        #region Poll Method Handles

        public ServiceResult PollStatusMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid pollID, ref string status, ref string errorInformation)
        {
            log.Debug("PollStatusMethodHandler() -- Poll ID" + pollID);

            status = string.Empty;
            errorInformation = string.Empty;
            lock (m_lock)
            if (_PollDeviceFinderMap.ContainsKey(pollID))
            {
                IDeviceFinder deviceFinder = null;
                _PollDeviceFinderMap.TryGetValue(pollID, out deviceFinder);

                if (deviceFinder != null)
                {
                    errorInformation = "";
                }
            }
            return ServiceResult.Good;
        }

        /// <summary>
        /// Returns the finder's device list, serialized, plus the numeric code of Good; for an
        /// unknown poll id or a null finder the serialized empty DeviceIdentifierList is returned,
        /// so callers always receive a parsable string. Serialization runs after the lock is
        /// released.
        /// </summary>
        public ServiceResult PollResultMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid pollID, ref int status, ref string result, ref string diagnosticInfo)
        {
            log.Debug("PollResultMethodHandler() -- Poll ID" + pollID);
            ProLink.Core.StatusCode operationStatus = ProLink.Core.StatusCode.Good;
            result = string.Empty;
            diagnosticInfo = string.Empty;


            DeviceIdentifierList deviceList = new DeviceIdentifierList();

            lock (m_lock)
            if (_PollDeviceFinderMap.ContainsKey(pollID))
            {
                IDeviceFinder deviceFinder = null;
                _PollDeviceFinderMap.TryGetValue(pollID, out deviceFinder);

                if (deviceFinder != null)
                {
                    deviceList = deviceFinder.GetDeviceList();
                }
            }

            result = ProLink.Core.Serializer<DeviceIdentifierList>.SerializeObject(deviceList);

            status = (int)operationStatus.Code;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Stops the finder only while IsInProgress reports true; an unknown id or an idle finder
        /// is a no-op. The finder stays in the map, so its results and errors can still be read
        /// after stopping.
        /// </summary>
        public ServiceResult StopPollMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid pollID, ref string result)
        {
            log.Debug("StopPollMethodHandler() -- Poll ID" + pollID);
            result = string.Empty;

            lock (m_lock)
            if (_PollDeviceFinderMap.ContainsKey(pollID))
            {
                IDeviceFinder deviceFinder = null;
                _PollDeviceFinderMap.TryGetValue(pollID, out deviceFinder);

                if (deviceFinder != null && deviceFinder.IsInProgress())
                {
                    deviceFinder.Stop();
                }            
            
            }
            return ServiceResult.Good;
        }

        /// <summary>
        /// Creates a finder for the connection parameters through ChannelFactory, initializes it
        /// with the same split properties and stores it under a new random poll id returned to the
        /// client; nothing runs until StartPollMethodHandler is called with that id.
        /// </summary>
        public ServiceResult InitializePollMethodHandler(ISystemContext context, MethodState method, NodeId objectId, string connectionParameter, ref  Uuid pollID)
        {

            log.Debug("StartPollMethodHandler() -- Connection Parameter" + connectionParameter);

            pollID =  new Uuid(Guid.NewGuid());

            //get device
            IDeviceFinder deviceFinder = ChannelFactory.GetDeviceFinder(NamedProperties.Split(connectionParameter));
            deviceFinder.Initialize(NamedProperties.Split(connectionParameter));

            // Only the map insertion is locked; the finder is fully initialized before other
            // handlers can see it.
            lock (m_lock)
            _PollDeviceFinderMap[pollID] = deviceFinder;

            return ServiceResult.Good;
        }
        /// <summary>
        /// Starts the search on a new thread and returns at once, so clients follow its progress
        /// with IsPollInProgress and GetPollEstimatedTime. statusCode is 0 and the result is Good
        /// even when the poll id is unknown and nothing is started.
        /// </summary>
        public ServiceResult StartPollMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid pollID, ref int statusCode, ref string diagnosticInfo)
        {
            diagnosticInfo = string.Empty;
            statusCode = 0;

            lock (m_lock)
            if (_PollDeviceFinderMap.ContainsKey(pollID))
            {
                IDeviceFinder deviceFinder = _PollDeviceFinderMap[pollID];
                if (deviceFinder != null)
                {
                    //start poll
                    Thread pollThread = new Thread(new ParameterizedThreadStart(RunPoll));
                    pollThread.Start(deviceFinder);
                }
            }
            return ServiceResult.Good;
        }

        /// <summary>
        /// Body of the poll thread: Find runs outside m_lock, so the query handlers can take the
        /// lock and read the same finder while the search is still running.
        /// </summary>
        private void RunPoll(object o)
        {
            IDeviceFinder deviceFinder = o as IDeviceFinder;
            if (deviceFinder != null)
            {
                deviceFinder.Find();
            }
        }

        /// <summary>
        /// result is false for an unknown id, so a client cannot tell an unknown poll from a
        /// finished one.
        /// </summary>
        internal ServiceResult IsPollInProgressMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid pollID, ref bool result)
        {
            log.Debug("IsPollInProgressMethodHandler() -- Poll ID" + pollID);
            result = false;

            lock (m_lock)
            if (_PollDeviceFinderMap.ContainsKey(pollID))
            {
                IDeviceFinder deviceFinder = null;
                _PollDeviceFinderMap.TryGetValue(pollID, out deviceFinder);

                if (deviceFinder != null)
                {
                    result = deviceFinder.IsInProgress();
                }
            }
            return ServiceResult.Good;
        }

        /// <summary>
        /// timeRemaining is 0 for an unknown poll id; the connect-side
        /// GetEstimatedTimeMethodHandler uses -1 for the same case.
        /// </summary>
        public ServiceResult GetpollEstimatedTimeMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid pollID, ref int timeRemaining)
        {
            timeRemaining = 0;

            IDeviceFinder deviceFinder = null;
            lock (m_lock)
            if (_PollDeviceFinderMap.ContainsKey(pollID))
            {
                _PollDeviceFinderMap.TryGetValue(pollID, out deviceFinder);

                if (deviceFinder != null)
                {
                    timeRemaining = deviceFinder.GetTimeRemaining();
                }
            }
            return ServiceResult.Good;
        }

        /// <summary>
        /// Returns the finder's errors, serialized; when the id is unknown or the finder reports no
        /// errors, the serialized empty collection is returned instead, so the output always parses
        /// as a DiagnosticInfoCollection.
        /// </summary>
        public ServiceResult GetPollErrorListMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid pollID, ref String errorString)
       {
            IDeviceFinder deviceFinder = null;
        errorString = string.Empty;

            ProLink.Core.DiagnosticInfoCollection diagnosticInfoCollection = new ProLink.Core.DiagnosticInfoCollection();

        lock (m_lock)
        if (_PollDeviceFinderMap.ContainsKey(pollID))
        {
            _PollDeviceFinderMap.TryGetValue(pollID, out deviceFinder);

            if (deviceFinder != null && deviceFinder.GetErrors().Count > 0)
            {
                diagnosticInfoCollection = deviceFinder.GetErrors();
            }
        }


            errorString = Serializer<ProLink.Core.DiagnosticInfoCollection>.SerializeObject(diagnosticInfoCollection);

            return ServiceResult.Good;
        }
        public ServiceResult ClearPollErrorListMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid pollID, ref String errorString)
        {
            ProLink.Core.DiagnosticInfoCollection diagnosticInfoCollection = new ProLink.Core.DiagnosticInfoCollection();
            IDeviceFinder deviceFinder = null;

            errorString = string.Empty;
            lock (m_lock)
            if (_PollDeviceFinderMap.ContainsKey(pollID))
            {
                _PollDeviceFinderMap.TryGetValue(pollID, out deviceFinder);

                if (deviceFinder != null)
                {
                    diagnosticInfoCollection = new ProLink.Core.DiagnosticInfoCollection();

                }
            }

            errorString = Serializer<ProLink.Core.DiagnosticInfoCollection>.SerializeObject(diagnosticInfoCollection);

            return ServiceResult.Good;
        }
        #endregion

        #region Connect Method Handles

        /// <summary>
        /// Creates a connector for the parameters through ChannelFactory and stores it under a new
        /// random connection id before initializing it; no connection is made until
        /// ConnectDeviceMethodHandler is called with that id.
        /// </summary>
        public ServiceResult InitializeConnectMethodHandler(ISystemContext context, MethodState method, NodeId objectId, string connectionParameters, ref Uuid connectionID)
        {
            connectionID = Uuid.Empty;
            IDataSourceConnector deviceConnector = ChannelFactory.GetDeviceConnector(NamedProperties.Split(connectionParameters));

            connectionID = new Uuid(Guid.NewGuid());
            _DeviceConnectionMap[connectionID] = deviceConnector;

            // The calling session id is kept on the connector; SetupDevice later passes it on so
            // the device state is connected under that session.
            deviceConnector.SessionID = context.SessionId;
            deviceConnector.Initialize(NamedProperties.Split(connectionParameters));
            return ServiceResult.Good;
        }

        /// <summary>
        /// An unknown connection id is ignored and still returns Good.
        /// </summary>
        public ServiceResult ConnectDeviceMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid connectionID)
        {
        if (_DeviceConnectionMap.ContainsKey(connectionID))
        {
            IDataSourceConnector deviceConnector = _DeviceConnectionMap[connectionID];
            // This server becomes the connector's DeviceSetup, which is the object that offers
            // SetupDevice below for building the device's address space.
            deviceConnector.DeviceSetup = this;
            // The connectors report their progress through a worker and divide it by the device count, as the
            // connection views hand them on; one device is connected per connection id.
            deviceConnector.ConnectionBackgroundWorker = new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true };
            deviceConnector.deviceCount = 1;

            // The connection runs on its own thread, so the method call returns before the device
            // is connected.
            Thread connectThread = new Thread(new ParameterizedThreadStart(ConnectDeviceThread));
            connectThread.Start(deviceConnector);
        }
        return ServiceResult.Good;
        }

        /// <summary>
        /// Starts the connector and then keeps this thread alive, checking every 10 ms, until the
        /// connector no longer reports itself in progress.
        /// </summary>
        private void ConnectDeviceThread(object obj)
        {
            IDataSourceConnector deviceConnector = obj as IDataSourceConnector;
            if (deviceConnector != null)
            {
                deviceConnector.Connect();
                //wait for connection to acomplish
                while (deviceConnector.IsInProgress())
                {
                    Thread.Sleep(10);
                }

            }
        }

        /// <summary>
        /// The stored session id is cast with 'as', so a value that is not a NodeId becomes null
        /// and the device is connected without a session, as in the other overload; a null
        /// connector does nothing.
        /// </summary>
        public void SetupDevice(IDataSourceConnector deviceConnector)
        {
            if (deviceConnector != null)
            {
                SetupDeviceAddressSpace(deviceConnector.SessionID as NodeId, deviceConnector.DataSource);
            }
        }

        /// <summary>
        /// Asks the connector to stop if the id is known; the connector stays in the map, so its
        /// state can still be queried afterwards.
        /// </summary>
        public ServiceResult StopConnectionMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid connectionID)
        {
            if (_DeviceConnectionMap.ContainsKey(connectionID) && _DeviceConnectionMap[connectionID] != null)
            {
                _DeviceConnectionMap[connectionID].Stop();
            }

            return ServiceResult.Good;
        }

        /// <summary>
        /// deviceID stays empty unless the connector exists and already has an identity.
        /// </summary>
        public ServiceResult GetConnectedDeviceIdMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid connectionID, ref string deviceID)
        {
            deviceID = string.Empty;
            if (_DeviceConnectionMap.ContainsKey(connectionID) && _DeviceConnectionMap[connectionID] != null && _DeviceConnectionMap[connectionID].Identity != null)
            {
                deviceID = _DeviceConnectionMap[connectionID].Identity.DeviceID;           
            }

            return ServiceResult.Good;
        }

        /// <summary>
        /// Returns the connector's whole identity, serialized; deviceDentifier stays empty for an
        /// unknown connection id.
        /// </summary>
        public ServiceResult GetConnectedDeviceIdentifierMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid connectionID, ref string deviceDentifier)
        {
            IDataSourceConnector info = null;
            deviceDentifier = string.Empty;

            _DeviceConnectionMap.TryGetValue(connectionID, out info);

            if (info != null)
            {               
                deviceDentifier = Serializer<DeviceIdentity>.SerializeObject(info.Identity);
            }

            return ServiceResult.Good;
        }

        /// <summary>
        /// result is false for an unknown connection id; otherwise it is the connector's own
        /// in-progress flag.
        /// </summary>
        public ServiceResult IsConnectionInProgressMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid connectionID, ref bool result)
        {
            IDataSourceConnector info = null;

            result = false;

            _DeviceConnectionMap.TryGetValue(connectionID, out info);

            if (info != null)
            {
                result = info.IsInProgress();
            }

            return ServiceResult.Good;
        }

        /// <summary>
        /// result is false for an unknown connection id; otherwise it is the connector's
        /// IsConnected value.
        /// </summary>
        public ServiceResult IsDeviceConnectedMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid connectionID, ref bool result)
        {
            IDataSourceConnector info = null;

            result = false;

            _DeviceConnectionMap.TryGetValue(connectionID, out info);

            if (info != null)
            {
                result = info.IsConnected;
            }

            return ServiceResult.Good;
        }

        public ServiceResult GetConnectionErrorListMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid connectionID, ref string errorString)
        {
            IDataSourceConnector connector = null;
            errorString = string.Empty;

            if (_DeviceConnectionMap.ContainsKey(connectionID))
            {
                _DeviceConnectionMap.TryGetValue(connectionID, out connector);
            }

            return ServiceResult.Good;
        }

        public ServiceResult ClearConnectionErrorListMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid connectionID)
        {
            return ServiceResult.Good;
        }

        /// <summary>
        /// estimatedTime is -1 for an unknown connection id, otherwise the connector's
        /// GetTimeRemaining value.
        /// </summary>
        public ServiceResult GetEstimatedTimeMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid connectionID, ref int estimatedTime)
        {
            IDataSourceConnector connector = null;
            estimatedTime = -1;

            _DeviceConnectionMap.TryGetValue(connectionID, out connector);
            if (connector != null)
            {
                estimatedTime = connector.GetTimeRemaining();

            }

            return ServiceResult.Good;
        }

        /// <summary>
        /// Returns the connector's ConnectedDeviceString, or an empty string when the connection id
        /// is unknown.
        /// </summary>
        public ServiceResult GetConnectionPropertiesMethodHandler(ISystemContext context, MethodState method, NodeId objectId, Uuid connectionID, ref string connectionProperties)
        {
            IDataSourceConnector connector = null;

            connectionProperties = string.Empty;

            _DeviceConnectionMap.TryGetValue(connectionID, out connector);
            if (connector != null)
            {
                connectionProperties = connector.ConnectedDeviceString;
            }

            return ServiceResult.Good;
        }
        #endregion

        /// <summary>
        /// Looks up the finder under m_lock and returns the device its search is currently working
        /// on.
        /// </summary>
        public ServiceResult GetCurrentPollDeviceMethodStateMethod(ISystemContext context, MethodState method, NodeId objectId, Uuid pollId, ref string deviceInfo)
        {

            lock (m_lock)
            if (_PollDeviceFinderMap.ContainsKey(pollId))
            {
                IDeviceFinder deviceFinder = _PollDeviceFinderMap[pollId];

                if (deviceFinder != null)
                {
                    deviceInfo = deviceFinder.GetCurrentPollDevice();
                }
            }
            return ServiceResult.Good;
        }
       

        #endregion


    }
}
