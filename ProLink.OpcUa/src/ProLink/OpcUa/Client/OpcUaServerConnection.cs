using System;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.Ua.Configuration;

using ProLink.Core;
using ProLink.Core.Client.Connection;
using ProLink.Core.Util;

using StatusCode = ProLink.Core.StatusCode;
using DiagnosticInfoCollection = Opc.Ua.DiagnosticInfoCollection;


namespace ProLink.OpcUa.Client
{
    /// <summary>
    /// Represents the connection to a OPC-UA Server
    /// </summary>
    public class OpcUaServerConnection : NetworkChannel, INetworkChannel
    {

        /// <summary>
        /// This is set at the end of Open and is null until then, or when the name is not found.
        /// </summary>
        private NodeId _PortStatusMethodNodeId = null;

        private static CertificateValidationEventHandler m_CertificateValidation;


        public OpcUaServerConnection()
        {
            
        }

        #region Properties

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(OpcUaServerConnection));

        private ApplicationConfiguration m_configuration;

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public ApplicationConfiguration Configuration
        {
            get
            {
                return m_configuration;
            }
            set
            {
                // The reference check keeps the same configuration from having the handler
                // attached a second time when it is assigned again.
                if (!Object.ReferenceEquals(m_configuration, value))
                {
                    if (m_configuration != null)
                    {
                        // Detach from the previous configuration's validator so it no longer calls
                        // into this instance once it has been replaced.
                        m_configuration.CertificateValidator.CertificateValidation -= m_CertificateValidation;
                    }

                    m_configuration = value;

                    if (m_configuration != null)
                    {
                        m_configuration.CertificateValidator.CertificateValidation += m_CertificateValidation;
                    }
                }
            }
        }

        public Session Session { get; set; }

        #endregion

     


        #region INetworkConnection Member

        /// <summary>
        /// Connect to the Server
        /// </summary>
        /// <param name="connnectionString"></param>
        /// <param name="deviceConnector"></param>
        /// <returns></returns>
        public StatusCode Connect(string connnectionString, out IDataSourceConnector deviceConnector)
        {
            Guard.StringNotNullOrEmpty(connnectionString, "connnectionString"); 

            // The connection string is only checked for being non-empty. The connector is built
            // from this connection instead.
            OpcUaDataSourceConnector connector = new OpcUaDataSourceConnector(this);
            connector.Initialize();
            deviceConnector = connector;
            return StatusCode.Good;

        }

        #endregion


        #region BrowserHelper functions

        public NodeId SystemNodeId { get; protected set; }
        public NodeId NetworkNodeId { get; protected set; }

        /// <summary>
        /// Find the Node with the specified name and return the Id.
        /// </summary>
        /// <param name="rootId"></param>
        /// <param name="findNode"></param>
        /// <returns></returns>
        public NodeId FindNodeId(ExpandedNodeId rootId, string findNode)
        {
            
            Guard.ArgumentNotNull(rootId, "rootId");
            Guard.StringNotNullOrEmpty(findNode, "findNode");

            NodeId retVal = null; 

            Browser Browser = new Browser(Session);
            Browser.BrowseDirection = BrowseDirection.Forward;
            Browser.ReferenceTypeId = null;
            Browser.IncludeSubtypes = true;
            // Unspecified puts no restriction on node class, and the null reference type above
            // puts none on reference type, so every forward reference is considered.
            Browser.NodeClassMask = (int)NodeClass.Unspecified;
            // Only the first batch of references returned by the server is examined, so a child
            // that falls beyond the server's per-call limit is not found.
            Browser.ContinueUntilDone = false;
            ReferenceDescriptionCollection references = null;
            references = Browser.Browse((NodeId)rootId);


            foreach (ReferenceDescription reference in references)
            {
                // The match is an exact, case-sensitive comparison against the browse name's
                // string form, which includes the namespace index prefix (for example "2:System").
                // The first match wins.
                if (reference.BrowseName.ToString() == findNode)
                {
                    retVal = (NodeId)reference.NodeId;
                    break;
                }
            }

            if (null == retVal)
            {
                log.Error("Could not found OPC UA Node in the address space => " + findNode);
            }

            return retVal;
        }


        #endregion

        #region Session Event Handlers


        /// <summary>
        /// Processes a SubscriptionsChanged event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void Session_SubscriptionsChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Processes a PublishError event.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="e">The <see cref="Opc.Ua.Client.PublishErrorEventArgs"/> instance containing the event data.</param>
        void Session_PublishError(Session session, PublishErrorEventArgs e)
        {
            log.Info("OPC Session Publish error ");
        }

        /// <summary>
        /// Processes a KeepAlive event.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="e">The <see cref="Opc.Ua.Client.KeepAliveEventArgs"/> instance containing the event data.</param>
        void Session_KeepAlive(Session session, KeepAliveEventArgs e)
        {

        }

        /// <summary>
        /// Processes a SessionClosing event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void SessionClosing(object sender, EventArgs e)
        {
            log.Info("OPC Session closed");
        }


        /// <summary>
        /// Handles a CertificateValidate event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Opc.Ua.CertificateValidationEventArgs"/> instance containing the event data.</param>
        void CertificateValidator_CertificateValidation(CertificateValidator validator, CertificateValidationEventArgs e)
        {
            if (e.Error != null)
            {
                log.Warn("OPC UA server certificate rejected => " + e.Error.StatusCode);
            }

            e.Accept = false;
        }

        #endregion

        #region INetworkConnection Member


        /// <summary>
        /// Get a IDeviceFinder to poll for connected devices. 
        /// </summary>       
        /// <returns></returns>
        public StatusCode Poll(string connectionString, out IDeviceFinder deviceFinder)
        {
            Guard.StringNotNullOrEmpty(connectionString, "connectionString");

            StatusCode retVal = StatusCode.Good;

            // The connection string is only checked for being non-empty. The finder is built from
            // this connection.
            deviceFinder = new OpcUaPollDeviceFinder(this);

            return retVal;
        }

        #endregion

        #region INetworkConnection Member

        /// <summary>
        /// Close the Connection
        /// </summary>
        public void Close()
        {
            try
            {
                // Any exception from closing is logged at Debug level and is not passed to the
                // caller.
                Session.Close();
            }
            catch (Exception e)
            {
                log.Debug("Error while closing session", e);;
            }
        }

        #endregion

        public static EndpointDescription SelectEndpoint(string discoveryUrl, bool useSecurity)
        {
            // needs to add the '/discovery' back onto non-UA TCP URLs.
            if (!discoveryUrl.StartsWith(Utils.UriSchemeOpcTcp) && !discoveryUrl.EndsWith("/discovery"))
            {
                discoveryUrl += "/discovery";
            }

            // parse the selected URL.
            Uri uri = new Uri(discoveryUrl);

            EndpointConfiguration configuration = EndpointConfiguration.Create();
            // This timeout, in milliseconds, applies to the discovery call only. The session uses
            // its own configuration.
            configuration.OperationTimeout = 50000;

            EndpointDescription selectedEndpoint = null;

            // Connect to the server's discovery endpoint and find the available configuration.
            using (DiscoveryClient client = DiscoveryClient.Create(uri, configuration))
            {
                EndpointDescriptionCollection endpoints = client.GetEndpoints(null);

                // select the best endpoint to use based on the selected URL and the useSecurity flag. 
                for (int ii = 0; ii < endpoints.Count; ii++)
                {
                    EndpointDescription endpoint = endpoints[ii];

                    // check for a match on the URL scheme.
                    if (endpoint.EndpointUrl.StartsWith(uri.Scheme))
                    {
                        // if security NOT requested then can choose the first endpoint that does not specify security.
                        if (!useSecurity)
                        {
                            // Without security, only endpoints with mode None qualify. With
                            // security, every mode except None qualifies.
                            if (endpoint.SecurityMode != MessageSecurityMode.None)
                            {
                                continue;
                            }
                        }
                        else if (endpoint.SecurityMode == MessageSecurityMode.None)
                        {
                            continue;
                        }

                        // always pick the first available endpoint by default.           
                        if (selectedEndpoint == null)
                        {
                            selectedEndpoint = endpoint;
                        }

                        // The security level is a relative measure assigned by the server to the 
                        // endpoints that it returns. Clients should always pick the highest level
                        // unless they have a reason not too.
                        if (endpoint.SecurityLevel > selectedEndpoint.SecurityLevel)
                        {
                            // The highest SecurityLevel wins. On a tie the earlier endpoint is
                            // kept, so levels 1, 3, 3 select the first endpoint with level 3.
                            selectedEndpoint = endpoint;
                        }
                    }
                }

                // pick the first available endpoint by default.
                if (selectedEndpoint == null && endpoints.Count > 0)
                {
                    // This fallback ignores both the scheme match and the useSecurity flag; taking
                    // an unsecured endpoint despite the request is logged.
                    selectedEndpoint = endpoints[0];
                    if (useSecurity && selectedEndpoint.SecurityMode == MessageSecurityMode.None)
                    {
                        log.Warn("No secured endpoint found, using the unsecured endpoint " + selectedEndpoint.EndpointUrl);
                    }
                }
            }

            // if a server is behind a firewall it may return URLs that are not accessible to the client.
            // This problem can be avoided by assuming that the domain in the URL used to call 
            // GetEndpoints can be used to access any of the endpoints. This code makes that conversion.
            // Note that the conversion only makes sense if discovery uses the same protocol as the endpoint.

            Uri endpointUrl = Utils.ParseUri(selectedEndpoint.EndpointUrl);

            // Host and port are rewritten only when the endpoint's scheme matches the discovery
            // URL's scheme. The path of the endpoint URL is kept.
            if (endpointUrl != null && endpointUrl.Scheme == uri.Scheme)
            {
                UriBuilder builder = new UriBuilder(endpointUrl);
                // Host and port come from the URL the caller used, so an endpoint reported under
                // an address unreachable from the client is redirected to the address that reached
                // discovery.
                builder.Host = uri.DnsSafeHost;
                builder.Port = uri.Port;
                selectedEndpoint.EndpointUrl = builder.ToString();
            }

            // return the selected endpoint.
            return selectedEndpoint;
        }

        /// <summary>
        /// Open the connection with the specified address (string).
        /// </summary>
        /// <param name="connectionUrl"></param>
        public void Open(string connectionUrl)
        {
            Guard.StringNotNullOrEmpty(connectionUrl, "connectionUrl");

            // This must run before Configuration is assigned below, because the setter attaches
            // m_CertificateValidation. A null handler at that point would attach nothing. The
            // field is static, so every instance shares it and the most recent Open replaces it.
            m_CertificateValidation = new CertificateValidationEventHandler(CertificateValidator_CertificateValidation);

            ApplicationInstance serverInstance = new ApplicationInstance();
            serverInstance.ApplicationType = Opc.Ua.ApplicationType.Client;
            // This selects the configuration section that LoadApplicationConfiguration reads.
            serverInstance.ConfigSectionName = "DataAccessClient";
            
            // load the application configuration.
            serverInstance.LoadApplicationConfiguration(false);

            // check the application certificate.
            serverInstance.CheckApplicationInstanceCertificate(false, 0);

            ApplicationConfiguration configuration = serverInstance.ApplicationConfiguration;
            Configuration = configuration;

            // The session always asks for a secured endpoint. If none exists, SelectEndpoint falls
            // back to the first endpoint listed and logs a warning when it is unsecured.
            EndpointDescription endpoint = SelectEndpoint(connectionUrl, true);

            // A null identity opens the session as an anonymous user.
            IUserIdentity user = null;

            // initializes the endpointConfiguration
            EndpointConfiguration endpointConfiguration = EndpointConfiguration.Create(Configuration);

            ConfiguredEndpoint cEndpoint = new ConfiguredEndpoint(null, endpoint, endpointConfiguration);

        

            // The name is non-empty, so the ternary below always uses it rather than the
            // application name.
            string sessionId = "IxleRia";

            // Creates the session
            Session = Session.Create(
                    Configuration,
                    cEndpoint,
                    false,
                    String.IsNullOrEmpty(sessionId) ? configuration.ApplicationName : sessionId,
                    60000,
                    user,
                    null);

            // The keep-alive interval is 10000 ms, inside the 60000 ms session timeout passed to
            // Session.Create.
            Session.KeepAliveInterval = 10000;
            Session.ReturnDiagnostics = DiagnosticsMasks.All;
            Session.SessionClosing += new EventHandler(SessionClosing);
            Session.KeepAlive += new KeepAliveEventHandler(Session_KeepAlive);
            Session.PublishError += new PublishErrorEventHandler(Session_PublishError);
            Session.SubscriptionsChanged += new EventHandler(Session_SubscriptionsChanged);

            NodeId ExpanededNodeId = Objects.ObjectsFolder;
            Browser browser = new Browser(Session);
           
            // The three lookups depend on each other: System is searched under the Objects folder,
            // Network under System, and the method under Network. FindNodeId returns null when a
            // name is missing, and that null is passed on to the next lookup.
            INode parentNode = browser.Session.NodeCache.Find(ExpanededNodeId);
            SystemNodeId = FindNodeId(parentNode.NodeId, "2:System");
            NetworkNodeId = FindNodeId(new ExpandedNodeId(SystemNodeId), "2:Network" );
            
            _PortStatusMethodNodeId = FindNodeId(new ExpandedNodeId(NetworkNodeId), "2:GetSerialPortsStatus");
        }


        protected ResponseHeader CallMethod(NodeId objectNodeId, NodeId methodNodeId, VariantCollection   inputArgumentCollection,  out VariantCollection outputArgumentCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Both outputs stay null unless the service result and the first method result are
            // both Good.
            outputArgumentCollection = null;
            diagnosticInfoCollection = null;

            CallMethodRequest request = new CallMethodRequest();
            
            request.MethodId = methodNodeId;
            request.ObjectId = objectNodeId;
            request.InputArguments = inputArgumentCollection;

            CallMethodRequestCollection collection = new CallMethodRequestCollection();
            collection.Add(request);

            CallMethodResultCollection results = new CallMethodResultCollection();

            // This header, marked bad, is what gets returned when Session.Call throws.
            ResponseHeader rh = new ResponseHeader();

            try
            {

                // Call the methods 
                rh = Session.Call(
                    null,
                    collection,
                    out results,
                    out diagnosticInfoCollection
                    );

                // Check the results 


                if (Opc.Ua.StatusCode.IsGood(rh.ServiceResult) && results.Count > 0 && Opc.Ua.StatusCode.IsGood(results[0].StatusCode))
                {
                    outputArgumentCollection = results[0].OutputArguments;
                }
                else if (Opc.Ua.StatusCode.IsGood(rh.ServiceResult) && results.Count > 0)
                {
                    // A method call that fails is reported in the header, as a failed service is.
                    rh.ServiceResult = results[0].StatusCode;
                }
            }
            catch (Exception e)
            {
                log.Error("OPC UA method call failed", e);
                rh.ServiceResult = Opc.Ua.StatusCodes.BadUnexpectedError;
            }


            return rh;
        }

        public StatusCode GetPortStatus(out PortStatusList portStatusList)
        {
            StatusCode retValue = StatusCode.Good;
            // The caller receives an empty list whenever the call produces no output argument.
            portStatusList = new PortStatusList();

            string portListAsString = String.Empty;
            
            VariantCollection inputArgumentCollection = new VariantCollection();
            VariantCollection outputArgumentcollection;

            DiagnosticInfoCollection diagnosticInfo;

            ResponseHeader rh = new ResponseHeader();
           

            // The method is called on the Network object with no input arguments.
            rh = CallMethod(NetworkNodeId, _PortStatusMethodNodeId, inputArgumentCollection,
                                    out outputArgumentcollection, out diagnosticInfo);
            if (Opc.Ua.StatusCode.IsBad(rh.ServiceResult))
            {
                retValue = new StatusCode(rh.ServiceResult.Code);
            }
            if (null != outputArgumentcollection && outputArgumentcollection.Count > 0)
            {
                Variant val = outputArgumentcollection[0];
                Object o = val.Value;
                if (null != o)
                {
                    // The first output argument is cast directly to string, so any other type
                    // throws here.
                    portListAsString = (string)outputArgumentcollection[0].Value;
                    portStatusList = PortStatusList.ToPortStatusList(portListAsString);
                }
            }

            return retValue;
        }   
    }


}
