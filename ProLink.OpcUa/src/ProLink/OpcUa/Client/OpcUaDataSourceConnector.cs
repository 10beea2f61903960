/*
 * Runs a device connection hosted on an OPC UA server by calling methods on a server object, and
 * wraps the connected device in an OpcUaDataSource. Initialize() must run first: it browses from
 * the node with numeric id 85 down to "2:System" and "2:Network", and caches the node id of each
 * server method. Initialize(properties) then calls InitializeConnect to get a connection Uuid,
 * which every later call sends as its only input argument. Connect() starts the server-side
 * connect and polls IsInProgress every 50 ms until it finishes or CancelOperation is set, as Stop
 * does; on success it builds the data source. Every server call goes through CallMethod, which
 * returns output arguments only when both the call and its first result are good.
 */
using System;
using Opc.Ua;
using Opc.Ua.Client;
using ProLink.Core;
using ProLink.Core.Util;
using log4net;
using DiagnosticInfoCollection = Opc.Ua.DiagnosticInfoCollection;
using DiagnosticInfo = ProLink.Core.DiagnosticInfo;
using StatusCode = ProLink.Core.StatusCode;

namespace ProLink.OpcUa.Client
{
    /// <summary>
    /// State is split: the node ids and the connection Uuid live here, while IsConnected,
    /// DataSource, CancelOperation, ConnectionProperties, _IsInProgress and the members forwarded
    /// at the end come from DataSourceConnectorBase.
    /// </summary>
    public class OpcUaDataSourceConnector : DataSourceConnectorBase, IDataSourceConnector
    {

        private static readonly ILog log = LogManager.GetLogger(typeof(OpcUaDataSourceConnector));
        /// <summary>
        /// Supplies the session used for browsing, and is the connection handed to each
        /// OpcUaDataSource that Connect creates.
        /// </summary>
        private OpcUaServerConnection _ServerConnection;

        #region Private Fields

        /// <summary>
        /// Each node id below is null until Initialize() runs, and stays null if no child with the
        /// searched browse name is found under its parent.
        /// </summary>
        private NodeId _NddaNodeId;
        /// <summary>
        /// The object on which every server method is invoked; CallMethod passes it as the ObjectId
        /// of each request.
        /// </summary>
        private NodeId _ConnectionObjectNodeId;
        private NodeId _InitializeConnectMethodNodeId;
        private NodeId _ConnectDeviceMethodNodeId;
        private NodeId _StopConnectionMethodNodeId;
        private NodeId _IsInProgressMethodNodeId;
        private NodeId _TimeRemainingMethodNodeId;
        private NodeId _GetErrorListMethodNodeId;
        private NodeId _ConnectResultMethodId;
        private NodeId _IsConnectedMethodNodeId;
        private NodeId _GetDeviceIdentifierMethodNodeId;
        private NodeId _ClearErrorListMethodNodeId;
        private NodeId _GetConnectionPropertiesMethodNodeId;
        #endregion /Private Fields



        #region Constructors, Destructor, Initialization

        /// <summary>
        /// OpcUaDataSourceConnector constructor
        /// </summary>
        /// <param name="serverConnection">The server connection.</param>
        public OpcUaDataSourceConnector(OpcUaServerConnection serverConnection) 
            : base()
        {
            _ServerConnection = serverConnection;
            // Session is taken from the connection once, here; CallMethod uses this property,
            // while browsing uses _ServerConnection.Session, so reassigning Session later changes
            // only where methods are called.
            this.Session = serverConnection.Session;
        }


        #endregion /Constructors, Destructor, Initialization

        #region Public Properties

        public Session Session { get; set; }

        // Members the connector interface asks for, as the other connectors hold them.
        public System.ComponentModel.BackgroundWorker ConnectionBackgroundWorker { get; set; }

        public int deviceCount { get; set; }

        public string GetLogInStatus()
        {
            return "-1";
        }

        /// <summary>
        /// Stays Uuid.Empty until InitializeConnect gets an id back from the server; every later
        /// method call wraps this value in a Variant and sends it as its single input argument.
        /// </summary>
        private Uuid _ConnectionId = Uuid.Empty;
        #endregion /Public Properties

        #region Delegated Methods

        #region IDataSourceConnector Methods

        /// <summary>
        /// Stores the properties and opens a connection on the server. The node ids from
        /// Initialize() must already be set, because InitializeConnect uses them.
        /// </summary>
        public StatusCode Initialize(NamedProperties connectionProperties)
        {
            // Throws for a null or empty property collection before any state is changed.
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionPropertiesss"); 
            _IsInProgress = false;
            ConnectionProperties = connectionProperties;

            InitializeConnect();
           
            return StatusCode.Good;
        }

        /// <summary>
        /// Resolves each node id by browsing one level at a time: first the child "2:System" of
        /// node 85, then "2:Network" under it, then each method name under that network object.
        /// </summary>
        public void Initialize()
        {

            Browser browser = new Browser(_ServerConnection.Session);
            // Casting the uint gives a numeric NodeId in namespace 0, which is looked up in the
            // session's node cache; if the cache has no such node, nodeServer is null and the next
            // line throws.
            NodeId serverId = (NodeId)85u;
            INode nodeServer = browser.Session.NodeCache.Find(serverId);
            
            _NddaNodeId = this.FindNodeId(nodeServer.NodeId, "2:System");
            _ConnectionObjectNodeId = this.FindNodeId(_NddaNodeId, "2:Network");
            _InitializeConnectMethodNodeId = this.FindNodeId(_ConnectionObjectNodeId, "2:InitializeConnect");
            _ConnectDeviceMethodNodeId = this.FindNodeId(_ConnectionObjectNodeId, "2:ConnectDevice");
            _StopConnectionMethodNodeId = this.FindNodeId(_ConnectionObjectNodeId, "2:StopConnection");
            _IsInProgressMethodNodeId = this.FindNodeId(_ConnectionObjectNodeId, "2:IsConnectionInProgress");
            _TimeRemainingMethodNodeId = this.FindNodeId(_ConnectionObjectNodeId, "2:GetEstimatedConnectionTime");
            _GetErrorListMethodNodeId =  this.FindNodeId(_ConnectionObjectNodeId, "2:GetErrorList");
            _ConnectResultMethodId = this.FindNodeId(_ConnectionObjectNodeId, "2:GetConnectedDeviceId");
            _IsConnectedMethodNodeId = this.FindNodeId(_ConnectionObjectNodeId, "2:IsDeviceConnected");
            _GetDeviceIdentifierMethodNodeId = this.FindNodeId(_ConnectionObjectNodeId, "2:GetConnectedDeviceIdentifier");
            _ClearErrorListMethodNodeId = this.FindNodeId(_ConnectionObjectNodeId, "2:ClearErrorList");
            _GetConnectionPropertiesMethodNodeId = this.FindNodeId(_ConnectionObjectNodeId, "2:GetConnectionProperties");
        }

        /// <summary>
        /// Returns the node id of the first direct child of rootId whose browse name matches
        /// findNode, or null when none matches. With a null ReferenceTypeId and NodeClassMask 0,
        /// forward references of every type and node class are searched.
        /// </summary>
        private NodeId FindNodeId(ExpandedNodeId rootId, string findNode)
        {
            Guard.ArgumentNotNull(rootId, "rootId");
            Guard.StringNotNullOrEmpty(findNode, "findNode");
            NodeId returnId = null;
            Browser browser = new Browser(_ServerConnection.Session);
            browser.BrowseDirection = BrowseDirection.Forward;
            browser.ReferenceTypeId = null;
            browser.IncludeSubtypes = true;
            browser.NodeClassMask = 0;
            browser.ContinueUntilDone = false;
            ReferenceDescriptionCollection references = null;

            references = browser.Browse((NodeId)rootId);

            foreach (var item in references)
            {
                // QualifiedName.ToString() puts the namespace index before the name, so index 2
                // with name InitializeConnect gives "2:InitializeConnect"; this is why every
                // search string carries the "2:" prefix.
                if (item.BrowseName.ToString() == findNode)
                {
                    returnId = (NodeId)item.NodeId;
                    break;
                }
            }
            return returnId;
        }

        /// <summary>
        /// Invokes one method on one object in a single Session.Call request.
        /// outputArgumentCollection stays null unless the service result is good, at least one
        /// result came back and the first result's status is good, so callers check for null and
        /// for an empty collection before they read index 0. Example: a Good service result with a
        /// Bad method result gives null outputs, so IsInProgress returns false and the wait in
        /// Connect ends.
        /// </summary>
        protected ResponseHeader CallMethod(NodeId objectNodeId, NodeId methodNodeId, VariantCollection inputArgumentCollection, 
                                                          out VariantCollection outputArgumentCollection,
                                                          out DiagnosticInfoCollection diagnosticInfoCollection)
        {

            var _BoundStatusCode = new Opc.Ua.StatusCode(StatusCodes.Good);
            outputArgumentCollection = null;
            diagnosticInfoCollection = null;

            // Create
            var method = new CallMethodRequest { MethodId = methodNodeId, ObjectId = objectNodeId, InputArguments = inputArgumentCollection };
            var methodRequestCollection = new CallMethodRequestCollection() {method};
            var methodResultCollection = new CallMethodResultCollection();
            var response = new ResponseHeader();

            try
            {
                // Exceptions from the call are logged and passed on to the caller.
                response = Session.Call(null, methodRequestCollection, out methodResultCollection, out diagnosticInfoCollection);

                if (Opc.Ua.StatusCode.IsGood(response.ServiceResult)
                    && methodResultCollection.Count > 0
                    && Opc.Ua.StatusCode.IsGood(methodResultCollection[0].StatusCode))
                {
                    outputArgumentCollection = methodResultCollection[0].OutputArguments;
                }

                if (Opc.Ua.StatusCode.IsBad(response.ServiceResult))
                {
                    _BoundStatusCode = response.ServiceResult;
                }
            }
            catch (Exception ex)
            {
                log.Error("Server method call failed", ex);
                // Rethrowing keeps the original stack trace. The polling block in Connect catches
                // the exception, but the other public methods pass it on to their callers.
                throw;
            }


            return response;
        }

        /// <summary>
        /// Asks the server to clear the error list for the current connection id; the outputs are
        /// not read.
        /// </summary>
        private void ClearError()
        {

            var connectionIdVariant = new Variant(_ConnectionId);
            var variantInputArgumentCollection = new VariantCollection { connectionIdVariant };
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            CallMethod(_ConnectionObjectNodeId, _ClearErrorListMethodNodeId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);

        }
        
        /// <summary>
        /// Connects this instance to the device
        /// </summary>
        /// <returns>
        /// Always <c>Good</c>.
        /// </returns>
        public StatusCode Connect()
        {
            
            // Set before starting, so the base-class flag reports work in progress while the loop
            // below runs.
            _IsInProgress = true;

            try
            {
                log.Info("Connect Device Starts");
                // StartConnect only starts the device connection on the server; the polling below
                // finds out how it ended.
                StartConnect();

                // Each pass makes one server call and then sleeps 50 ms, so a connect that takes
                // about 2 s needs roughly 40 polls. Stop, called from another thread, sets
                // CancelOperation, and the loop ends on its next check.
                while ((IsInProgress()) && (!CancelOperation))
                {
                    System.Threading.Thread.Sleep(50);
                }
            }
            catch (Exception exception)
            {
             
            }

            // This line is also reached when StartConnect or a poll threw, because the catch above
            // discards the exception; the server is then asked directly whether the device
            // connected.
            if ((IsDeviceConnected()) && (!CancelOperation))
            {
                string connectResult;
                // The string returned by GetConnectedDeviceId is given to the new OpcUaDataSource
                // together with the same server connection.
                connectResult = GetConnectResult();
                var dataSource = new OpcUaDataSource(_ServerConnection, connectResult);
                dataSource.Connect();
                // The identity is fetched after dataSource.Connect() and set on the data source
                // before the data source is published through DataSource and IsConnected.
                var identity = GetDeviceIdentifier();
                dataSource.Identity = identity;
                DataSource = dataSource;
                IsConnected = true;
                _IsInProgress = false;
            }
            else if (CancelOperation)
            {
                // On cancel only the flag is cleared. When the device is not connected and no
                // cancel was requested, _IsInProgress stays true.
                _IsInProgress = false;
            }

            return StatusCode.Good;
        }

        public override void Stop()
        {
            // The server is told to stop first, and then the local flags are cleared so the
            // Connect() polling loop exits on its next pass, also when the server call fails.
            try
            {
                StopConnect(_ConnectionId.ToString());
            }
            finally
            {
                _IsInProgress = false;
                CancelOperation = true;
            }
        }

        /// <summary>
        /// Returns null when the call gives no output or a null value. Otherwise the first output
        /// must be a string, or the cast throws, and that string is deserialized into a
        /// DeviceIdentity.
        /// </summary>
        private DeviceIdentity GetDeviceIdentifier()
        {
            DeviceIdentity result = null;
            var connectionIdVariant = new Variant(_ConnectionId);
            var variantInputArgumentCollection = new VariantCollection { connectionIdVariant };
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            CallMethod(_ConnectionObjectNodeId, _GetDeviceIdentifierMethodNodeId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);

            if (outputVariantCollection != null && outputVariantCollection.Count > 0)
            {
                string response;
                var variant = outputVariantCollection[0];
                if (variant.Value != null)
                {
                    response = (string)outputVariantCollection[0].Value;
                    result = Serializer<DeviceIdentity>.DeserializeObject(response);
                }
            }
            return result;
        }
         
        /// <summary>
        /// Sends the connection properties as one string and keeps the Uuid the server returns as
        /// _ConnectionId. If no value comes back, _ConnectionId keeps its previous value, which is
        /// Uuid.Empty on a first call.
        /// </summary>
        private void InitializeConnect()
        {
            var connectionPropertiesVariant = new Variant(ConnectionProperties.ToString());
            var variantInputArgumentCollection = new VariantCollection { connectionPropertiesVariant };

            // Invoke the InitializeConnect method.
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            CallMethod(_ConnectionObjectNodeId, _InitializeConnectMethodNodeId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);

            if (outputVariantCollection != null && outputVariantCollection.Count > 0)
            {
                var variant = outputVariantCollection[0];
                if (variant.Value != null)
                {
                  _ConnectionId =  (Uuid)outputVariantCollection[0].Value;
                }
            }
        }
        
        /// <summary>
        /// Invokes ConnectDevice for the current connection id; how the connect goes is read later
        /// through IsInProgress and IsDeviceConnected.
        /// </summary>
        public void StartConnect()
        {
            var connectionIdVariant = new Variant(_ConnectionId);
            var variantInputArgumentCollection = new VariantCollection { connectionIdVariant };

            // Invoke the ConnectDevice method.
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            CallMethod(_ConnectionObjectNodeId, _ConnectDeviceMethodNodeId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);

            if (outputVariantCollection != null && outputVariantCollection.Count > 0)
            {
                var doIt = outputVariantCollection[0].Value;
            }
        }

        public void StopConnect(string connectionId)
        {
            // Throws for a null or empty connectionId before the server is contacted.
            Guard.StringNotNullOrEmpty(connectionId, "connectionId");
            var connectionIdVariant = new Variant(_ConnectionId);
            var variantInputArgumentCollection = new VariantCollection { connectionIdVariant };
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            CallMethod(_ConnectionObjectNodeId, _StopConnectionMethodNodeId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);
         
        }

        /// <summary>
        /// Returns the server's IsConnectionInProgress answer converted with Convert.ToBoolean, or
        /// false when no output came back. A failed call therefore reads as finished and ends the
        /// wait in Connect.
        /// </summary>
        public override bool IsInProgress()
        {
            bool result = false;
            var connectionIdVariant = new Variant(_ConnectionId);
            var variantInputArgumentCollection = new VariantCollection { connectionIdVariant };
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;


         
            CallMethod(_ConnectionObjectNodeId, _IsInProgressMethodNodeId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);
            if (outputVariantCollection != null && outputVariantCollection.Count > 0)
            {

                var variant = outputVariantCollection[0];
                if (variant.Value != null)
                {
                    result = Convert.ToBoolean(outputVariantCollection[0].Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the same pattern as IsInProgress but calls IsDeviceConnected. It returns false
        /// when there is no output, and Connect then builds no data source.
        /// </summary>
        public bool IsDeviceConnected()
        {
            bool result = false;
            var connectionIdVariant = new Variant(_ConnectionId);
            var variantInputArgumentCollection = new VariantCollection { connectionIdVariant };
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            CallMethod(_ConnectionObjectNodeId, _IsConnectedMethodNodeId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);

            if (outputVariantCollection != null && outputVariantCollection.Count > 0)
            {

                var variant = outputVariantCollection[0];
                if (variant.Value != null)
                {
                    result = Convert.ToBoolean(outputVariantCollection[0].Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first output converted with Convert.ToInt32, or -1 when none came back. A
        /// double is rounded to the nearest whole number, with ties going to the even one, so 2.5
        /// gives 2 and 3.5 gives 4; a value outside the Int32 range throws OverflowException.
        /// </summary>
        public override int GetTimeRemaining()
        {
            StatusCode result = StatusCode.Bad;
           
            var connectionIdVariant = new Variant(_ConnectionId);
            var variantInputArgumentCollection = new VariantCollection { connectionIdVariant };
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            CallMethod(_ConnectionObjectNodeId, _TimeRemainingMethodNodeId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);

            if (outputVariantCollection != null && outputVariantCollection.Count > 0)
            {

                var variant = outputVariantCollection[0];
                if (variant.Value != null)
                {
                    
                    return Convert.ToInt32(outputVariantCollection[0].Value);
                }
            }
            return -1;
        }

        /// <summary>
        /// Fetches the error list as one serialized string and deserializes it. With no output,
        /// errors stays an empty string; any exception during deserialization returns a new empty
        /// collection instead of passing the exception on.
        /// </summary>
        public override ProLink.Core.DiagnosticInfoCollection GetErrors()
        {
            StatusCode result = StatusCode.Bad;
            var errors = string.Empty;
            var connectionIdVariant = new Variant(_ConnectionId);
            var variantInputArgumentCollection = new VariantCollection { connectionIdVariant };
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            CallMethod(_ConnectionObjectNodeId, _GetErrorListMethodNodeId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);
            ProLink.Core.DiagnosticInfoCollection collection;

            if (outputVariantCollection != null && outputVariantCollection.Count > 0)
            {
                var variant = outputVariantCollection[0];
                if (variant.Value != null)
                {
                    // ToString() is used rather than a cast, so a value that is not a string still
                    // reaches the deserializer as text.
                    errors = outputVariantCollection[0].Value.ToString();
                }
            }

            try
            {
                collection = Serializer<ProLink.Core.DiagnosticInfoCollection>.DeserializeObject(errors);
            }
            catch (Exception exception)
            {
                return new ProLink.Core.DiagnosticInfoCollection();
            }
            
            return collection;
        }

        /// <summary>
        /// Returns the id string of the connected device, or an empty string when the call gives no
        /// output; Connect uses it to build the data source.
        /// </summary>
        public string GetConnectResult()
        {
            var returnString = string.Empty;
            var connectionIdVariant = new Variant(_ConnectionId);
            var variantInputArgumentCollection = new VariantCollection { connectionIdVariant };
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            CallMethod(_ConnectionObjectNodeId, _ConnectResultMethodId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);
            if (outputVariantCollection != null && outputVariantCollection.Count > 0)
            {
                var variant = outputVariantCollection[0];
                if (variant.Value != null)
                {
                    returnString = (string)outputVariantCollection[0].Value;
                }
            }
            return returnString;
        }

        /// <summary>
        /// This calls the GetConnectedDeviceIdentifier method and returns its raw string.
        /// </summary>
        public string GetConnectedDeviceIdentifier()
        {
            // Uses the same method node as GetDeviceIdentifier but returns the text without
            // deserializing it.
            var returnString = string.Empty;
            var connectionIdVariant = new Variant(_ConnectionId);
            var variantInputArgumentCollection = new VariantCollection { connectionIdVariant };
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            CallMethod(_ConnectionObjectNodeId, _GetDeviceIdentifierMethodNodeId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);
            if (outputVariantCollection != null && outputVariantCollection.Count > 0)
            {
                var variant = outputVariantCollection[0];
                if (variant.Value != null)
                {
                    returnString = (string)outputVariantCollection[0].Value;
                }
            }
            return returnString;
        }

        /// <summary>
        /// Asks the server for the properties of the current connection as one string and parses it
        /// with NamedProperties.Split. With no output, an empty NamedProperties is returned rather
        /// than null.
        /// </summary>
        public NamedProperties GetConnectionProperties()
        {
            NamedProperties properties = new NamedProperties();
            var connectionProperty = string.Empty;
            var connectionIdVariant = new Variant(_ConnectionId);
            var variantInputArgumentCollection = new VariantCollection { connectionIdVariant };
            VariantCollection outputVariantCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            CallMethod(_ConnectionObjectNodeId, _GetConnectionPropertiesMethodNodeId, variantInputArgumentCollection, out outputVariantCollection, out diagnosticInfoCollection);
            if (outputVariantCollection != null && outputVariantCollection.Count > 0)
            {
                var variant = outputVariantCollection[0];
                if (variant.Value != null)
                {
                    connectionProperty = (string)outputVariantCollection[0].Value;
                    properties = NamedProperties.Split(connectionProperty);
                }
            }

            return properties;
        }


        #endregion /IDataSourceConnector Methods

        #endregion /Delegated Methods

        #region Explicit interface methods
        /// <summary>
        /// These explicit implementations expose base-class members through IDataSourceConnector;
        /// only SessionID and DeviceSetup can be set through the interface.
        /// </summary>
        bool IDataSourceConnector.IsConnected
        {
            get { return this.IsConnected; }
        }

        int IDataSourceConnector.MaxTime
        {
            get { return this.MaxTime; }
        }

        string IDataSourceConnector.ConnectedDeviceString
        {
            get { return this.ConnectedDeviceString; }
        }

        NamedProperties IDataSourceConnector.ConnectionProperties
        {
            get { return this.ConnectionProperties; }
        }

        IDataSource IDataSourceConnector.DataSource
        {
            get { return this.DataSource; }
        }

        DiagnosticInfo IDataSourceConnector.DiagnosticInfo
        {
            get { return this.DiagnosticInfo; }
        }

        DeviceIdentity IDataSourceConnector.Identity
        {
            get { return this.Identity; }
        }

        object IDataSourceConnector.SessionID
        {
            get { return this.SessionID; }
            set { this.SessionID = value; }
        }

        IDeviceSetup IDataSourceConnector.DeviceSetup
        {
            get { return this.DeviceSetup; }
            set { this.DeviceSetup = value; }
        }
        #endregion

    }



 
}
