/*
 * Exposes one device on an OPC UA server as a data source that reads and writes item values.
 * Connect walks down by browse name from the Objects folder through System, Network and Devices to
 * the node named after the device id, and caches that node's children by browse name. Reads and
 * writes turn each item name into a namespace-2 browse name and resolve it to a node through that
 * cache, browsing under the device node on a miss. They then send one batched Read or Write to the
 * session and map each result back to its item. Server methods for communication status and
 * disconnect go through CallMethod on the Network object. The batch Read and Write overloads share
 * one lock and the node cache, and Connect must run first because item lookups browse under the
 * device node it resolves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using log4net;
using StatusCode = ProLink.Core.StatusCode;
using DiagnosticInfo = ProLink.Core.DiagnosticInfo;
using DiagnosticInfoCollection = ProLink.Core.DiagnosticInfoCollection;

namespace ProLink.OpcUa.Client
{
    public class OpcUaDataSource : DataSource, IDataSource
    {
        /// <summary>
        /// Shared by all instances; failed lookups, read and write errors and failed method calls
        /// are logged here.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(OpcUaDataSource));
        /// <summary>
        /// Supplies the session that the shared browser, Connect and Disconnect browse with.
        /// </summary>
        private OpcUaServerConnection _ServerConnection;
        /// <summary>
        /// The node named after the device id under Devices, resolved in Connect; every item lookup
        /// browses its children.
        /// </summary>
        private NodeId _DeviceObjectId;
        /// <summary>
        /// The System node under the Objects folder, resolved in Connect and resolved again in
        /// Disconnect.
        /// </summary>
        private NodeId _NddaNodeId;
        /// <summary>
        /// The Network node; it is passed as the object id for both server method calls.
        /// </summary>
        private NodeId _DeviceConnectionObjectId;
        /// <summary>
        /// The Devices folder under Network, the parent of the device node.
        /// </summary>
        private NodeId _DevicesFolderId;
        /// <summary>
        /// Resolved only inside Disconnect, just before it is called.
        /// </summary>
        private NodeId _DisConnectMethodId;
        /// <summary>
        /// Assigned only through Identity; GetCommunicationStatus sends its DeviceID, while Connect
        /// and Disconnect use the constructor's device id instead.
        /// </summary>
        private DeviceIdentity _DeviceIdentifier;
        /// <summary>
        /// Built once in the constructor and reused by FindNodeId and FindNodeReference for every
        /// one-level browse.
        /// </summary>
        private Browser browser;
        /// <summary>
        /// Resolved under Network in Connect; GetCommunicationStatus calls it.
        /// </summary>
        protected NodeId _GetDeviceCommunicationStatusMethodNodeId;
        /// <summary>
        /// Taken from the server connection in the constructor; reads, writes, method calls and
        /// subscriptions all go through it.
        /// </summary>
        public Session Session
        {
            get;
            protected set;
        }

        #region IDataSource Members

        /// <summary>
        /// Reads through Identity, so Identity must be assigned before this is read; assigning
        /// throws NotImplementedException.
        /// </summary>
        public string DeviceID
        {
            get { return _DeviceIdentifier.DeviceID; }            
            set
            {
                throw new NotImplementedException();
            }
        }

        public DeviceIdentity Identity
        {
            get
            {
                return _DeviceIdentifier;
            }
            set
            {
                _DeviceIdentifier = value;
            }
        }

        /// <summary>
        /// Both accessors throw NotImplementedException; this source addresses nodes by item name,
        /// not by a numeric address.
        /// </summary>
        public int Address
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Explicit interface member that hands out the configuration held by the DataSource base
        /// class.
        /// </summary>
        IConfiguration IDataSource.DeviceConfiguration
        {
            get
            {
                return base.DeviceConfiguration;
            }
        }

        // Members the data source interface asks for, as the other data sources hold them: the address overloads
        // are not supported.
        public ItemValueResultCollection ReadonLoadValueResultCollection { get; set; }

        public FloatingPointByteorderSettings FloatingPointByteorderSettings { get; set; }

        public DoubleFloatingPointByteorderSettings DoubleFloatingPointByteorderSettings { get; set; }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos, int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos, int address)
        {
            throw new NotSupportedException();
        }

        #endregion
        /// <summary>
        /// Taken by the batch Read and Write overloads, so one instance runs only one batched
        /// request at a time and updates its node cache from one thread at a time.
        /// </summary>
        object _lock = new object();
        /// <summary>
        /// The device id given to the constructor; it supplies the browse name of the device node
        /// and the argument of the Disconnect call.
        /// </summary>
        string _DeviceId = string.Empty;
        /// <summary>
        /// Keyed by browse name text such as "2:Temperature". Connect fills it with every child of
        /// the device node, and GetReferenceDescription adds each later successful lookup; failed
        /// lookups are not stored, so they browse again on every request.
        /// </summary>
        Dictionary<string, ReferenceDescription> _NodeCacheDictionary = new Dictionary<string, ReferenceDescription>();
        /// <summary>
        /// Does no network work. It stores the connection and session and sets the shared browser
        /// to follow forward references of any type, because the reference type is null and
        /// subtypes are included, to nodes of every class, because the mask is 0.
        /// </summary>
        public OpcUaDataSource(OpcUaServerConnection serverConnection, string deviceId)
        {
            _ServerConnection = serverConnection;
            Session = serverConnection.Session;
            _DeviceId = deviceId;
            browser = new Browser(_ServerConnection.Session);
            browser.BrowseDirection = BrowseDirection.Forward;
            browser.ReferenceTypeId = null;
            browser.IncludeSubtypes = true;
            browser.NodeClassMask = 0;
            browser.ContinueUntilDone = false;
        }

        /// <summary>
        /// Each step browses one level below the previous node and matches on the exact browse
        /// name. For device id "D1" the chain is Objects, then "2:System", "2:Network", "2:Devices"
        /// and "2:D1". If a step finds nothing, FindNodeId logs and returns null, and that null
        /// becomes the root of the next step.
        /// </summary>
        public void Connect()
        {
            Browser nodeBrowser = new Browser(_ServerConnection.Session);
            // The standard Objects folder node in namespace 0; the session's node cache supplies
            // it as the starting node.
            NodeId rootNode = new NodeId((UInt32)Objects.ObjectsFolder);
            INode mfExcludeRootId = nodeBrowser.Session.NodeCache.Find(rootNode);
            _NddaNodeId = this.FindNodeId(mfExcludeRootId.NodeId, "2:System");
            _DeviceConnectionObjectId = this.FindNodeId(_NddaNodeId, "2:Network");
            _GetDeviceCommunicationStatusMethodNodeId = this.FindNodeId(_DeviceConnectionObjectId,
                     "2:GetDeviceCommunicationStatus");
            _DevicesFolderId = FindNodeId(_DeviceConnectionObjectId, "2:Devices");
            _DeviceObjectId = FindNodeId(_DevicesFolderId, "2:" + _DeviceId);
            ReferenceDescriptionCollection references = null;
            // If the session keep-alive has stopped, the child browse is skipped and the cache
            // stays empty; item lookups then browse on demand.
            if (!nodeBrowser.Session.KeepAliveStopped)
            {          
                references  = nodeBrowser.Browse(_DeviceObjectId);				
				foreach (ReferenceDescription description in references)
				{
					// The browse name's text form carries the namespace index, for example
					// "2:Temperature", which matches the "2:" keys built in
					// GetReferenceDescription. A later child with the same name overwrites an
					// earlier one.
					string nodeKey = description.BrowseName.ToString(); 
					_NodeCacheDictionary[nodeKey] = description;
				}						
			}
        }

        /// <summary>
        /// Calls the server's GetDeviceCommunicationStatus method on the Network object with
        /// Identity.DeviceID as its only input argument. The first output argument is converted to
        /// an int. The method returns 1 when the call fails, returns no outputs, or returns a null
        /// first output.
        /// </summary>
        public override int GetCommunicationStatus()
        {
            Variant inputArgument = new Variant(Identity.DeviceID);
            VariantCollection inputArgumentCollection = new VariantCollection();
            inputArgumentCollection.Add(inputArgument);
            VariantCollection outputArgumentCollection;
            Opc.Ua.DiagnosticInfoCollection diagnosticInfoCollection;
            this.CallMethod(_DeviceConnectionObjectId, _GetDeviceCommunicationStatusMethodNodeId, inputArgumentCollection,
                 out outputArgumentCollection, out diagnosticInfoCollection);
            if (outputArgumentCollection != null && outputArgumentCollection.Count > 0)
            {
                Variant firstOutput = outputArgumentCollection[0];
                if (firstOutput.Value != null)
                {
                    // Convert.ToInt32 accepts any numeric type, but it throws if the value does
                    // not fit in an int or is not convertible.
                    return Convert.ToInt32(outputArgumentCollection[0].Value);
                }    
            }
            return 1;
        }

        /// <summary>
        /// Browses one level below rootId with the shared browser and returns the NodeId of the
        /// first child whose browse name text equals findNode. A stopped keep-alive skips the
        /// browse, and any exception thrown while browsing is swallowed. In those cases, and when
        /// no child matches, the method logs an error and returns null.
        /// </summary>
        private NodeId FindNodeId(ExpandedNodeId rootId, string findNode)
        {
            Guard.ArgumentNotNull(rootId, "rootId");
            Guard.StringNotNullOrEmpty(findNode, "findNode");

			NodeId nodeId = null;
			try
            {
			    ReferenceDescriptionCollection references = null;
				
                if (!browser.Session.KeepAliveStopped)
                {					
					references = browser.Browse((NodeId)rootId);
                    foreach (ReferenceDescription description in references)
                    {
                       // The comparison is exact and case-sensitive and includes the namespace
                       // prefix, so "2:network" does not match "2:Network" and "Network" matches
                       // nothing.
                       if (description.BrowseName.ToString() == findNode)
                        {
                            nodeId = (NodeId)description.NodeId;
                            break;
                        }
                    }
				}			
			}
			catch (Exception)
			{	
			}
            if (nodeId == null)
            {
                log.Error("Could not find node id for " + findNode);
            }
            return nodeId;
        }

		/// <summary>
		/// Callers pass the bare item name, and this method adds the "2:" prefix, so "Temperature"
		/// is looked up as "2:Temperature". A cache hit is returned at once. A miss browses the
		/// device node's children, and only a non-null answer is cached. The method takes no lock
		/// itself; the batch Read and Write overloads call it while holding _lock.
		/// </summary>
		public ReferenceDescription GetReferenceDescription(string itemName)
		{
            Guard.StringNotNullOrEmpty(itemName, "itemName");

			ReferenceDescription node = null;

			itemName = "2:" + itemName;
			if (!_NodeCacheDictionary.ContainsKey(itemName))
            {	
				node = FindNodeReference(_DeviceObjectId, itemName);
				if (node != null)
				{
					_NodeCacheDictionary[itemName] = node;
				}	
			}
			else
			{
				node = _NodeCacheDictionary[itemName];
			}

			return node;	
		}

        /// <summary>
        /// Works like FindNodeId but returns the whole reference and does not check the keep-alive
        /// first. The scan stops at the child named "2:RestoreFactoryConfiguration", so that child
        /// and any children listed after it in browse order are never matched. Exceptions are
        /// logged at Info level and give null.
        /// </summary>
        private ReferenceDescription FindNodeReference(ExpandedNodeId rootId, string findNode)
        {
            Guard.ArgumentNotNull(rootId, "rootId");
            Guard.StringNotNullOrEmpty(findNode, "findNode");

			ReferenceDescription foriegnNode = null;
			try
            {
			    ReferenceDescriptionCollection references = null;
			
				references = browser.Browse((NodeId)rootId);
                foreach (ReferenceDescription description in references)
                {
                    if (description.BrowseName.ToString() == "2:RestoreFactoryConfiguration") break; // exclude the methods from the search result
					
                    if (description.BrowseName.ToString() == findNode)
                    {
                       foriegnNode = description;
                       break;
                    }
                }				
			}
			catch (System.Exception exp)
			{
			    log.Info("Unable to connect to the Remote Server", exp);
				return foriegnNode;
			}

			return foriegnNode;
        }

        /// <summary>
        /// The request is all or nothing. At the first item that cannot be resolved, the method
        /// returns 0x80050000 with both output collections empty, and nothing is sent to the
        /// server. Otherwise it reads the Value attribute of every node in one Session.Read.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemToReadCollection, out ItemValueResultCollection valueResultCollection, out DiagnosticInfoCollection nddaDiagnosticInfoCollection)
        {
            // Validate the operation
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemToReadCollection, "itemToReadCollection");

            StatusCode result = StatusCode.Good;
            // create the results collections
            nddaDiagnosticInfoCollection = new DiagnosticInfoCollection();
            valueResultCollection = new ItemValueResultCollection();
            lock (_lock)
            {
                // create the read values collection
                ReadValueIdCollection m_nodesToRead = new ReadValueIdCollection();
                foreach (Item item in itemToReadCollection)
                {
                    ReadValueId nodeToRead = new ReadValueId();
                    ReferenceDescription node = GetReferenceDescription(item.Name);
                    if (node == null)
                    {
                        log.Error("Could not find the OPC UA node for the device item " + item.Name);
                        result = (StatusCode)0x80050000;
                        return result;
                    }
                    nodeToRead.NodeId = (NodeId)node.NodeId;
                    nodeToRead.AttributeId = Attributes.Value; // Value Attribute
                    m_nodesToRead.Add(nodeToRead);
                }

                if (itemToReadCollection.Count != m_nodesToRead.Count)
                {
                    // Data source did not return a node identifier for the the item in the addess space
                    result = new StatusCode(0x803E0000);
                    DiagnosticInfo nddaDiagnostic = new DiagnosticInfo();
                    nddaDiagnostic.AdditionalInfo = "One or more nodes not defined in server addressspace";
                    log.Error("Couldn't locate the some items in the address space");
                    nddaDiagnosticInfoCollection.Add(nddaDiagnostic);
                }
                else
                {
                    DataValueCollection results;
                    Opc.Ua.DiagnosticInfoCollection diagnosticInfoCollection;
                    // read the current value
                    try
                    {
                        // A maxAge of 0 asks the server for a freshly obtained value rather than a
                        // cached one. Both source and server timestamps are requested.
                        this.Session.Read(
                            null,
                            0,
                            TimestampsToReturn.Both,
                            m_nodesToRead,
                            out results,
                            out diagnosticInfoCollection);
                    }
                    catch (Exception exc)
                    {
                        // A failed read leaves both output collections empty and returns the same
                        // 0x80050000 code used for an unresolved item.
                        log.Error("Error while reading data from device " + itemToReadCollection.ToString(), exc);
                        result = (StatusCode)0x80050000;
                        return result;
                    }
                    // Only the first result is inspected here, and a bad code is only logged; it
                    // does not change the returned status.
                    if (Opc.Ua.StatusCode.IsBad(results[0].StatusCode))
                    {
                        // this indicates that the server is alive but invalid
                        log.Error("Server sends the bad status code " + results[0].StatusCode);
                    }

                    // validate results returned
                    ClientBase.ValidateResponse(results, m_nodesToRead);
                    // This check and the ValidateResponse call above run outside the try block, so
                    // anything they throw reaches the caller instead of becoming a status code.
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfoCollection, m_nodesToRead);

                    // ii keeps each result paired with the item at the same position, because the
                    // server answers in request order. The Timestamp is the client's local time at
                    // mapping, not a timestamp returned by the server.
                    int ii = 0;
                    foreach (DataValue itemValue in results)
                    {
                        ItemValueResult valueResult = new ItemValueResult();
                        valueResult.Name = itemToReadCollection[ii].Name;
                        valueResult.ItemPath = itemToReadCollection[ii].ItemPath;
                        valueResult.Value = itemValue.Value;
                        valueResult.Timestamp = DateTime.Now;
                        valueResultCollection.Add(valueResult);
                        ii++;
                        // The status is reduced to two values: any code other than exactly Good,
                        // including uncertain codes, becomes Bad.
                        if (itemValue.StatusCode.Code == StatusCodes.Good)
                        {
                            valueResult.StatusCode = StatusCodes.Good;
                        }
                        else
                        {
                            valueResult.StatusCode = StatusCodes.Bad;
                        }
                    }
                    // Only AdditionalInfo is copied, and entries are not matched to items, so this
                    // collection may be shorter than the result collection.
                    foreach (Opc.Ua.DiagnosticInfo diagInfo in diagnosticInfoCollection)
                    {
                        DiagnosticInfo nddaDiagnostic = new DiagnosticInfo();
                        nddaDiagnostic.AdditionalInfo = diagInfo.AdditionalInfo;
                        nddaDiagnosticInfoCollection.Add(nddaDiagnostic);
                    }
                }
            }
            return result;
        }

        public StatusCode Read(OperationContext context, Item itemToRead, ItemValueResult resultValue, DiagnosticInfo diagnosticInfo)
        {
            return StatusCode.Good;
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, ItemResult result, DiagnosticInfo diagnosticInfo)
        {
            return StatusCode.Good;
        }

        /// <summary>
        /// Wraps the item in a one-element collection and forwards it to the batch Read. The first
        /// result is returned when there is one; diagnostics are dropped, so diagnosticInfo is
        /// always null. On a lookup failure resultValue stays null and the batch status is
        /// returned.
        /// </summary>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode result = StatusCode.Good;
            resultValue = null;
            diagnosticInfo = null;
            // create a collection containing the item to read and read its value
            ItemCollection itemToReadCollection = new ItemCollection();
            itemToReadCollection.Add(itemToRead);
            ItemValueResultCollection valueResult;
            DiagnosticInfoCollection nddaDiagnosticInfoCollection;
            result = this.Read(context,
                 itemToReadCollection,
                 out valueResult,
                 out nddaDiagnosticInfoCollection);
            if (valueResult != null && valueResult.Count > 0) resultValue = valueResult[0];
            return result;
        }

        /// <summary>
        /// Create a subscription with default settings.
        /// </summary>
        public Subscription CreateSubscription()
        {
            // Copies the settings of the session's DefaultSubscription. The subscription is added
            // to the session before Create, so Create runs against that session. The caller owns
            // the returned subscription and can hand it back to RemoveSubscription.
            Subscription subscription = new Subscription(this.Session.DefaultSubscription);
            this.Session.AddSubscription(subscription);

            subscription.Create();
            return subscription;
        }

        /// <summary>
        /// Remove a subscription from the session.
        /// </summary>
        public void RemoveSubscription(Subscription subscription)
        {
            // A null subscription is ignored instead of being passed to the session.
            if (subscription == null)
            {
                return;
            }
            this.Session.RemoveSubscription(subscription);
        }

        /// <summary>
        /// The request is all or nothing. The first unresolved item returns Bad with empty outputs,
        /// and nothing is written. Otherwise one Session.Write sends the Value attribute of every
        /// node. The overall status starts as Good, and each non-Good item code replaces it, so the
        /// last failing item decides the result. For item codes Good, X, Y the method returns Y.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValueCollection itemToWriteCollection, out ItemResultCollection resultCollection, out DiagnosticInfoCollection nddaDiagnosticInfoCollection)
        {
            // Validate the operation
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemToWriteCollection, "itemToWriteCollection");
            // create the results collections
            resultCollection = new ItemResultCollection();
            nddaDiagnosticInfoCollection = new DiagnosticInfoCollection();
            ProLink.Core.StatusCode statusCode = ProLink.Core.StatusCode.Bad;
            lock (_lock)
            {
                WriteValueCollection nodesToWrite = new WriteValueCollection();
                foreach (ItemValue itemToWrite in itemToWriteCollection)
                {
                    WriteValue nodeToWrite = new WriteValue();
                    ReferenceDescription node = GetReferenceDescription(itemToWrite.Name);
                    if (node == null)
                    {
                        log.Error(itemToWrite.Name + " Item not found");
                        statusCode = ProLink.Core.StatusCode.Bad;
                        return statusCode;
                    }
                    else
                    {
                        nodeToWrite.NodeId = (NodeId)node.NodeId;
                        DataValue itemValue = new DataValue();
                        itemValue.Value = itemToWrite.Value;
                        nodeToWrite.Value = itemValue;
                        nodeToWrite.AttributeId = Attributes.Value;
                        nodeToWrite.IndexRange = null; // not used at all by this server
                    }
                    nodesToWrite.Add(nodeToWrite);
                }

                if (nodesToWrite == null || nodesToWrite.Count == 0)
                {
                    statusCode = new ProLink.Core.StatusCode(0x80AB0000);
                    return statusCode;
                }

                StatusCodeCollection results = null;
                Opc.Ua.DiagnosticInfoCollection diagnosticInfos = null;

                // The write and the two validation calls are not wrapped in a try block, so
                // session or validation exceptions reach the caller.
                this.Session.Write(null, nodesToWrite, out results, out diagnosticInfos);
                // validate the response
                ClientBase.ValidateResponse(results, nodesToWrite);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, nodesToWrite);
                statusCode = ProLink.Core.StatusCode.Good;
                int ii = 0;
                // ii pairs each returned status code with the item at the same position in the
                // request.
                foreach (Opc.Ua.StatusCode statusCodeDescription in results)
                {
                    ItemResult result = new ItemResult();
                    result.StatusCode = statusCodeDescription.Code;
                    if (statusCodeDescription.Code != StatusCodes.Good)
                    {
                        statusCode = new ProLink.Core.StatusCode(statusCodeDescription.Code);
                    }
                    result.Name = itemToWriteCollection[ii].Name;
                    result.ItemPath = itemToWriteCollection[ii].ItemPath;
                    resultCollection.Add(result);
                    ii++;
                }
                // Only AdditionalInfo is copied, in server order, without matching each entry to
                // its item.
                foreach (Opc.Ua.DiagnosticInfo diagInfo in diagnosticInfos)
                {
                    DiagnosticInfo nddaDiagnostic = new DiagnosticInfo();
                    nddaDiagnostic.AdditionalInfo = diagInfo.AdditionalInfo;
                    nddaDiagnosticInfoCollection.Add(nddaDiagnostic);
                }
            }
            return statusCode;
        }

        /// <summary>
        /// Wraps one value in a collection and forwards it to the batch Write. The first item
        /// result is returned when there is one, and diagnostics are dropped. When the lookup
        /// fails, result stays null and Bad is returned.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode statusCode = StatusCode.Good;
            ItemValueCollection itemToWriteCollection = new ItemValueCollection();
            itemToWriteCollection.Add(itemToWrite);
            ItemResultCollection itemResultCollection = null;
            result = null;
            diagnosticInfo = null;
            DiagnosticInfoCollection nddaDiagnosticInfoCollection;
            statusCode = this.Write(context, itemToWriteCollection, out itemResultCollection, out nddaDiagnosticInfoCollection);
            if (itemResultCollection != null && itemResultCollection.Count > 0)
            {
                result = itemResultCollection[0];
            }
            return statusCode;
        }

        /// <summary>
        /// Calls a single method. outputArgumentCollection stays null unless both the service
        /// result and the first method result are Good. An exception is logged and shows as null
        /// outputs and a ResponseHeader marked bad.
        /// </summary>
        protected ResponseHeader CallMethod(
            NodeId objectNodeId,
            NodeId methodNodeId,
            VariantCollection inputArgumentCollection,
            out VariantCollection outputArgumentCollection,
            out Opc.Ua.DiagnosticInfoCollection diagnosticInfoCollection)
        {
            Opc.Ua.StatusCode serviceResult = new Opc.Ua.StatusCode(0);
            outputArgumentCollection = null;
            diagnosticInfoCollection = null;
            // Build the request
            CallMethodRequest request = new CallMethodRequest();
            request.MethodId = methodNodeId;
            request.ObjectId = objectNodeId;
            request.InputArguments = inputArgumentCollection; // Any input arguments for the method
            CallMethodRequestCollection nodeToCall = new CallMethodRequestCollection();
            nodeToCall.Add(request);

            // Make the call. Should only be one result in the collection
            CallMethodResultCollection results = new CallMethodResultCollection();
            // Created before the call, so the catch block can mark it and the caller still
            // receives a non-null header when Session.Call throws.
            ResponseHeader responseHeader = new ResponseHeader();
            try
            {
                responseHeader =
                    this.Session.Call(
                        null, // No request header
                        nodeToCall,
                        out results,
                        out diagnosticInfoCollection);
                // Verify if the method was properly call and result are OK
                if (Opc.Ua.StatusCode.IsGood(responseHeader.ServiceResult) && results.Count > 0 && Opc.Ua.StatusCode.IsGood(results[0].StatusCode))
                {
                    // Only one request is sent, so only the first result can carry its outputs.
                    outputArgumentCollection = results[0].OutputArguments;
                }
                if (Opc.Ua.StatusCode.IsBad(responseHeader.ServiceResult))
                {
                    serviceResult = responseHeader.ServiceResult;
                }
            }
            catch (Exception e)
            {
                log.Error("OPC UA method call failed", e);
                responseHeader.ServiceResult = Opc.Ua.StatusCodes.BadUnexpectedError;
            }
            return responseHeader;
        }

        /// <summary>
        /// Resolves System and Network again from the Objects folder, overwriting the fields
        /// Connect set, and then finds the Disconnect method under Network. It calls that method
        /// with the constructor's device id, not Identity.DeviceID. Outputs and status are ignored,
        /// and a failed call is only logged inside CallMethod.
        /// </summary>
        public void Disconnect()
        {
            Browser nodeBrowser = new Browser(_ServerConnection.Session);
            NodeId rootNode = new NodeId((UInt32)Objects.ObjectsFolder);
            INode mfExcludeRootId = nodeBrowser.Session.NodeCache.Find(rootNode);
          
            _NddaNodeId = this.FindNodeId(mfExcludeRootId.NodeId, "2:System");
            _DeviceConnectionObjectId = this.FindNodeId(_NddaNodeId, "2:Network");
            _DisConnectMethodId = this.FindNodeId(_DeviceConnectionObjectId,
                                            "2:Disconnect");
       
            Variant inputArgument1 = new Variant(_DeviceId);

            VariantCollection inputArgumentCollection = new VariantCollection();

            inputArgumentCollection.Add(inputArgument1);
 

            VariantCollection outputArgumentCollection;
            Opc.Ua.DiagnosticInfoCollection diagnosticInfoCollection;
            this.CallMethod(_DeviceConnectionObjectId, _DisConnectMethodId, inputArgumentCollection,
                                 out outputArgumentCollection, out diagnosticInfoCollection);
        }

        /// <summary>
        /// Appends a local timestamp, a separator line and one line per item name to a fixed text
        /// file. Every error, including failure to open the file, is swallowed, so logging never
        /// stops the caller.
        /// </summary>
        protected void LogItems(ItemCollection itemToReadCollection)
        {
            try
            {
                TextWriter tw = new StreamWriter("c:/datalog.txt", true);
                tw.WriteLine(DateTime.Now.ToString());
                tw.WriteLine("------------------------------------------------------------------------------------------");
                foreach (Item itemToRead in itemToReadCollection)
                {
                    tw.WriteLine(itemToRead.Name);
                }
                tw.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends lines to the same file in the form name=value, one per result, and skips null
        /// entries; errors are swallowed.
        /// </summary>
        protected void LogItems(ItemValueResult[] itemCollection)
        {
            try
            {
                TextWriter tw = new StreamWriter("c:/datalog.txt", true);
                tw.WriteLine(DateTime.Now.ToString());
                tw.WriteLine("------------------------------------------------------------------------------------------");

                foreach (ItemValueResult itemToRead in itemCollection)
                {
                    if (itemToRead != null)
                    {
                        tw.WriteLine(itemToRead.Name + "=" + itemToRead.Value);
                    }
                }
                tw.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike the collection overloads, a missing item does not stop the request. Its slot gets
        /// a result with code 0x80330000, and the other items are still read. The caller must
        /// allocate values and diagnosticInfos at least as long as the item collection, because
        /// both are written by item index.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemToReadCollection, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemToReadCollection, "itemToReadCollection");

            ProLink.Core.StatusCode statusCode = ProLink.Core.StatusCode.Good;
            Dictionary<ReadValueId, int> nodeIndexMap = new Dictionary<ReadValueId, int>();
            lock (_lock)
            {
                // create the read values collection
                ReadValueIdCollection m_nodesToRead = new ReadValueIdCollection();
                // This counts every item, found or not, so it is always the index of the current
                // item in the caller's collection.
                int originalCountOfNodesToRead = 0;
                foreach (var item in itemToReadCollection)
                {
                    ReadValueId nodeToRead = new ReadValueId();
                    ReferenceDescription node = GetReferenceDescription(item.Name);
                    if (node == null)
                    {
                        log.Error("Could not find the OPC UA node for the device item " + item.Name);
                        ItemValueResult iitem = new ItemValueResult();
                        iitem.Name = item.Name;
                        iitem.StatusCode = 0x80330000;
                        values[originalCountOfNodesToRead] = iitem;
                        ++originalCountOfNodesToRead;
                        continue;                        
                    }
                    else
                    {
                        // The request object itself is the key, added before its fields are set.
                        // The same instance comes back later from m_nodesToRead, so the lookup
                        // finds it. For items A, B and C with B missing, A maps to 0 and C maps to
                        // 2; the request holds two nodes, and results 0 and 1 land in values[0]
                        // and values[2].
                        nodeIndexMap[nodeToRead] = originalCountOfNodesToRead;
                        ++originalCountOfNodesToRead;
                        nodeToRead.NodeId = (NodeId)node.NodeId;
                        nodeToRead.AttributeId = Attributes.Value; // Value Attribute
                        m_nodesToRead.Add(nodeToRead);
                    }
                }


                // Any exception from the read, validation or mapping is logged and returns
                // 0x80050000. Slots already filled for missing items keep their entries.
                try
                {
                    DataValueCollection results;
                    Opc.Ua.DiagnosticInfoCollection diagnosticInfoCollection;
                    // read the current value

                    this.Session.Read(
                        null,
                        0,
                        TimestampsToReturn.Both,
                        m_nodesToRead, // Node to read
                        out results,
                        out diagnosticInfoCollection);

                    // validate results returned
                    ClientBase.ValidateResponse(results, m_nodesToRead);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfoCollection, m_nodesToRead);
                    int ii = 0;
                    foreach (ReadValueId nodeToRead in m_nodesToRead)
                    {
                        int resultIndex = nodeIndexMap[nodeToRead];
                        // If the server returns fewer results than requested nodes, the extra
                        // items' slots stay unfilled instead of being indexed out of range.
                        if (results.Count > ii)
                        {
                            DataValue itemValue = results[ii];                            
                            ItemValueResult valueResult = new ItemValueResult();
                            valueResult.Name = itemToReadCollection[resultIndex].Name;
                            valueResult.ItemPath = itemToReadCollection[resultIndex].ItemPath;
                            valueResult.Value = itemValue.Value;
                            valueResult.Timestamp = DateTime.Now;
                            // As in the collection overload, any code other than exactly Good
                            // becomes Bad.
                            if (itemValue.StatusCode.Code == StatusCodes.Good)
                            {
                                valueResult.StatusCode = StatusCodes.Good;
                            }
                            else
                            {
                                valueResult.StatusCode = StatusCodes.Bad;
                            }
                            
                            values[resultIndex] = valueResult;
                        }
                        // Diagnostics go to the same item index as the result, and they keep the
                        // inner status code, namespace and localized text in addition to
                        // AdditionalInfo. Null entries leave the slot untouched.
                        if (diagnosticInfoCollection.Count > ii)
                        {
                            Opc.Ua.DiagnosticInfo oDiag = diagnosticInfoCollection[ii];
                            if (oDiag != null)
                            {
                            DiagnosticInfo nddaDiagnostic = new DiagnosticInfo();
                            nddaDiagnostic.AdditionalInfo = oDiag.AdditionalInfo;
                            nddaDiagnostic.StatusCode.Code = oDiag.InnerStatusCode.Code;
                            nddaDiagnostic.NamespaceUri = oDiag.NamespaceUri;
                            nddaDiagnostic.LocalizedText = oDiag.LocalizedText;
                            diagnosticInfos[resultIndex] = nddaDiagnostic;
                        }
                        }
                        ++ii;
                    }

                }
                catch (Exception exc)
                {
                    log.Error("Error while reading data from device " + itemToReadCollection.ToString(), exc);
                    statusCode = (StatusCode)0x80050000;
                    return statusCode;
                }
                // Returns Good even when some items were missing or read badly; per-item codes are
                // in values.
                return statusCode;
            }
        }

        /// <summary>
        /// Missing items get 0x80330000 in their own slots, and the rest are written in one
        /// request, using the same per-object index map as the array Read. The caller must allocate
        /// results and diagnosticInfos at least as long as the item collection.
        /// </summary>
        public ProLink.Core.StatusCode Write(OperationContext context, ItemValueCollection itemToWriteCollection, ItemResult[] results, DiagnosticInfo[] diagnosticInfos)
        {
            // Validate the operation
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemToWriteCollection, "itemToWriteCollection");
            ProLink.Core.StatusCode statusCode = ProLink.Core.StatusCode.Bad;
            lock (_lock)
            {
                WriteValueCollection nodesToWrite = new WriteValueCollection();
                Dictionary<WriteValue, int> nodeIndexMap = new Dictionary<WriteValue, int>();
                int originalCountOfNodesToWrite = 0;
                foreach (ItemValue itemToWrite in itemToWriteCollection)
                {
                    WriteValue nodeToWrite = new WriteValue();
                    ReferenceDescription node = GetReferenceDescription(itemToWrite.Name);
                    if (node == null)
                    {
                        log.Error(itemToWrite.Name + " Item not found");
                        ItemResult iResult = new ItemResult(new ItemIdentifier(itemToWrite.Name));
                        iResult.StatusCode = 0x80330000;
                        results[originalCountOfNodesToWrite] = iResult;
                        ++originalCountOfNodesToWrite;
                        continue;
                    }
                    else
                    {
                        // The WriteValue instance is the key, so each status code found later by
                        // walking nodesToWrite returns to its original item index.
                        nodeIndexMap[nodeToWrite] = originalCountOfNodesToWrite;
                        ++originalCountOfNodesToWrite;
                        nodeToWrite.NodeId = (NodeId)node.NodeId;
                        DataValue itemValue = new DataValue();
                        itemValue.Value = itemToWrite.Value;
                        nodeToWrite.Value = itemValue;
                        nodeToWrite.AttributeId = Attributes.Value;
                        nodeToWrite.IndexRange = null; // not used at all by this server
                        nodesToWrite.Add(nodeToWrite);
                    }                    
                }
                StatusCodeCollection statusCodeCollection = null;
                Opc.Ua.DiagnosticInfoCollection diagnosticInfoCollection = null;
                // Until the write and validation succeed, the overall status stays Bad. An
                // exception is only logged, and the scan below still runs.
                try
                {
                    this.Session.Write(null, nodesToWrite, out statusCodeCollection, out diagnosticInfoCollection);
                    // validate the response
                    ClientBase.ValidateResponse(statusCodeCollection, nodesToWrite);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfoCollection, nodesToWrite);
                    statusCode = ProLink.Core.StatusCode.Good;
                    
                    int ii = 0;
                    foreach (WriteValue nodeToWrite in nodesToWrite)
                    {
                        int resultIndex = nodeIndexMap[nodeToWrite];
                        // If the server returns fewer status codes than nodes, the remaining slots
                        // stay unfilled.
                        if (statusCodeCollection.Count > ii)
                        {
                            Opc.Ua.StatusCode statusCodeDescription = statusCodeCollection[ii];
                            ItemResult result = new ItemResult();
                            result.StatusCode = statusCodeDescription.Code;
                            result.Name = itemToWriteCollection[resultIndex].Name;
                            result.ItemPath = itemToWriteCollection[resultIndex].ItemPath;
                            results[resultIndex] = result;
                        }
                        if (diagnosticInfoCollection.Count > ii)
                        {
                            Opc.Ua.DiagnosticInfo oDiag = diagnosticInfoCollection[ii];
                            if (oDiag != null)
                            {
                                DiagnosticInfo nddaDiagnostic = new DiagnosticInfo();
                                nddaDiagnostic.AdditionalInfo = oDiag.AdditionalInfo;
                                nddaDiagnostic.StatusCode.Code = oDiag.InnerStatusCode.Code;
                                nddaDiagnostic.NamespaceUri = oDiag.NamespaceUri;
                                nddaDiagnostic.LocalizedText = oDiag.LocalizedText;
                                diagnosticInfos[resultIndex] = nddaDiagnostic;
                            }
                        }
                        ++ii;
                    }
                }
                catch (Exception exc)
                {
                    log.Error("Error in writing values", exc);
                }
                // Scans the caller's results array in order and stops at the first problem. An
                // empty slot gives 0x80330000, and a non-Good entry gives its own code. For slots
                // Good, 0x80330000 (a missing item), Good, the method returns 0x80330000. The scan
                // covers the whole array, so every slot should hold a result or start out null.
                foreach (ItemResult res in results)
                {
                    if (res == null)
                    {
                        statusCode.Code = 0x80330000;
                        break;
                    }
                    else if (res != null)
                    {
                        if (res.StatusCode != StatusCodes.Good)
                        {
                            statusCode.Code = res.StatusCode.Code;
                            break;
                        }
                    }
                }
                return statusCode;
            }
        }
    }
}
