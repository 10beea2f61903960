/*
 * Drives device discovery that runs on an OPC UA server: it locates a Network object under System
 * in the server's address space and calls that object's poll methods remotely. The parameterless
 * Initialize, run by the constructor, browses one level at a time from the Objects folder to
 * resolve each method's NodeId. Initialize with connection properties must run next, so the server
 * hands back the poll id that later calls pass as their only input. Find starts the poll, callers
 * then query progress, status, time and the current device, GetDeviceList fetches the result, and
 * Stop ends it. Each remote call goes through CallMethod, which yields null outputs on any
 * failure, so callers fall back to defaults.
 */
using log4net;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.Ua.Configuration;
using ProLink.Core;
using ProLink.Core.Util;
using System;
using StatusCode = ProLink.Core.StatusCode;
using DiagnosticInfo = ProLink.Core.DiagnosticInfo;
using DiagnosticInfoCollection = Opc.Ua.DiagnosticInfoCollection;

namespace ProLink.OpcUa.Client
{
	/// <summary>
	/// The base class holds the shared state this class updates from server answers: the
	/// _IsInProgress and IsStop flags, the device list, the current device name and the connection
	/// properties.
	/// </summary>
	public class OpcUaPollDeviceFinder : DeviceFinderBase, IDeviceFinder
	{
		/// <summary>
		/// Browsing uses this connection's Session directly, while CallMethod uses the Session
		/// property.
		/// </summary>
		private OpcUaServerConnection _ServerConnection;
		/// <summary>
		/// Resolved once by Initialize; _NetworkNodeId is also the object id passed with every
		/// method call.
		/// </summary>
		private NodeId _SystemNodeId;
		private NodeId _NetworkNodeId;
		/// <summary>
		/// Each method id is null when no child of Network has the expected browse name.
		/// </summary>
		private NodeId _InitializePollMethodNodeId;
		private NodeId _StartPollMethodNodeId;
		private NodeId _StopPollMethodNodeId;
		private NodeId _IsInProgressMethodNodeId;
		private NodeId _PollStatusMethodNodeId;
		private NodeId _PollResultMethodNodeId;
		private NodeId _GetCurrentPollDeviceMethodNodeId;
		private NodeId _GetPollErrorListMethodNodeId;
		private NodeId _ClearPollErrorListMethodNodeId;
		private NodeId _GetPollEstimatedTimeMethodNodeId;
		/// <summary>
		/// Issued by the server's InitializePoll method; every other remote call sends it to
		/// identify the poll.
		/// </summary>
		private Uuid _PollId;

		/// <summary>
		/// Captured from the connection in the constructor.
		/// </summary>
		public Session Session { get; protected set; }

		public OpcUaPollDeviceFinder(OpcUaServerConnection connection)
		{
			_ServerConnection = connection;
			Session = connection.Session;

			// Node ids are resolved right away, so the connection's session has to be usable at
			// construction time.
			this.Initialize();
		}

		public void Initialize()
		{
			Browser browser = new Browser(_ServerConnection.Session);
			NodeId objectsFolder = Opc.Ua.Objects.ObjectsFolder;
			// Only the Objects folder's NodeId is used, as the root of the first browse.
			INode node = browser.Session.NodeCache.Find(objectsFolder);

			// Each lookup browses the children of the previous result, so System must be found
			// before Network and Network before the methods.
			_SystemNodeId = FindNodeId(node.NodeId, "2:System");
			_NetworkNodeId = FindNodeId(_SystemNodeId, "2:Network");

			_InitializePollMethodNodeId = FindNodeId(_NetworkNodeId, "2:InitializePoll");
			// The method browsed as PollDevice is the one StartPoll invokes.
			_StartPollMethodNodeId = FindNodeId(_NetworkNodeId, "2:PollDevice");
			_StopPollMethodNodeId = FindNodeId(_NetworkNodeId, "2:StopPoll");
			_IsInProgressMethodNodeId = FindNodeId(_NetworkNodeId, "2:IsPollInProgress");
			_PollStatusMethodNodeId = FindNodeId(_NetworkNodeId, "2:GetPollStatus");
			_PollResultMethodNodeId = FindNodeId(_NetworkNodeId, "2:GetPollResult");
			_GetPollErrorListMethodNodeId = FindNodeId(_NetworkNodeId, "2:GetPollErrorList");
			_ClearPollErrorListMethodNodeId = FindNodeId(_NetworkNodeId, "2:ClearPollErrorList");
			_GetPollEstimatedTimeMethodNodeId = FindNodeId(_NetworkNodeId, "2:GetPollEstimatedTime");
			_GetCurrentPollDeviceMethodNodeId = FindNodeId(_NetworkNodeId, "2:GetCurrentPollDevice");
		}

		/// <summary>
		/// Browses the direct children of rootId and returns the NodeId of the first reference
		/// whose browse name text equals findNode, or null when none matches.
		/// </summary>
		private NodeId FindNodeId(ExpandedNodeId rootId, string findNode)
		{
			Guard.ArgumentNotNull(rootId, "rootId");
			Guard.StringNotNullOrEmpty(findNode, "findNode");

			NodeId foundNodeId = null;
			Browser browser = new Browser(_ServerConnection.Session);
			browser.BrowseDirection = BrowseDirection.Forward;
			browser.ReferenceTypeId = null;
			browser.IncludeSubtypes = true;
			// A null reference type with subtypes included and a node class mask of 0 mean no
			// filtering, so every forward reference is considered.
			browser.NodeClassMask = 0;
			browser.ContinueUntilDone = false;
			ReferenceDescriptionCollection references = null;
			references = browser.Browse((NodeId)rootId);

			foreach (ReferenceDescription reference in references)
			{
				// QualifiedName.ToString prefixes a nonzero namespace index, so a child named
				// System in namespace 2 compares as "2:System" and findNode must carry that
				// prefix.
				if (reference.BrowseName.ToString() == findNode)
				{
					foundNodeId = (NodeId)reference.NodeId;
					break;
				}
			}

			return foundNodeId;
		}

		/// <summary>
		/// Asks the server which device the poll is handling now.
		/// </summary>
		public override string GetCurrentPollDevice()
		{
			StatusCode code = StatusCode.Bad;
			// Cleared first so a failed call reports an empty name rather than the previous
			// device.
			_CurrentPollDevice = "";

			Variant _InputArgument1 = new Variant(_PollId);
			VariantCollection inputArguments = new VariantCollection();
			inputArguments.Add(_InputArgument1);

			VariantCollection outputArguments;
			DiagnosticInfoCollection diagnosticInfos;

			CallMethod(_NetworkNodeId, _GetCurrentPollDeviceMethodNodeId, inputArguments, out outputArguments, out diagnosticInfos);

			if (outputArguments != null && outputArguments.Count > 0)
			{
				if (outputArguments[0].Value != null)
				{
					_CurrentPollDevice = Convert.ToString(outputArguments[0].Value);
				}
			}

			return _CurrentPollDevice;
		}

		/// <summary>
		/// Sends a single CallMethodRequest. Output arguments are set only when both the service
		/// result and the first method result are Good; otherwise they stay null. An exception is
		/// logged, leaves the outputs null and returns the ResponseHeader created below, marked bad.
		/// Callers must therefore treat a null output collection as "no answer".
		/// </summary>
		protected ResponseHeader CallMethod(
			NodeId objectNodeId, /* ID of the node that represents the object the method is to be invoked on. */
			NodeId methodNodeId, /* ID of the method node that is to be invoked. */
			VariantCollection inputArgumentCollection, /* Values for each input argument, must be in the same order as input arguments */
			out VariantCollection outputArgumentCollection, /* Values for each output argument, must be in the same order as output arguments */
			out DiagnosticInfoCollection diagnosticInfoCollection /* Returned diagnostics, should be checked for errors using the ErrorInfo */
			)
		{
			Opc.Ua.StatusCode code = StatusCodes.Good;
			outputArgumentCollection = null;
			diagnosticInfoCollection = null;

			CallMethodRequest request = new CallMethodRequest();
			request.MethodId = methodNodeId;
			request.ObjectId = objectNodeId;
			request.InputArguments = inputArgumentCollection;

			// build a collection of methods to call - in this the 
			// case the collection contains a single method.
			CallMethodRequestCollection requests = new CallMethodRequestCollection();
			requests.Add(request);

			CallMethodResultCollection results = new CallMethodResultCollection();
			ResponseHeader responseHeader = new ResponseHeader();

			try
			{
				responseHeader = Session.Call(null, requests, out results, out diagnosticInfoCollection);

				// Only the first result is examined because exactly one request was sent.
				if (Opc.Ua.StatusCode.IsGood(responseHeader.ServiceResult) && results.Count > 0 && Opc.Ua.StatusCode.IsGood(results[0].StatusCode))
				{
					outputArgumentCollection = results[0].OutputArguments;
				}
			}
			catch (Exception e)
			{
				log.Error("OPC UA method call failed", e);
				responseHeader.ServiceResult = Opc.Ua.StatusCodes.BadUnexpectedError;
			}

			return responseHeader;
		}

		//
		// Start polling for devices.
		private StatusCode StartPoll()
		{
			StatusCode code = StatusCode.Good;
			log.Info("Polling for devices...begin");

			Variant _InputArgument1 = new Variant(_PollId);
			VariantCollection inputArguments = new VariantCollection();
			inputArguments.Add(_InputArgument1);

			VariantCollection outputArguments;
			DiagnosticInfoCollection diagnosticInfos;

			CallMethod(_NetworkNodeId, _StartPollMethodNodeId, inputArguments, out outputArguments, out diagnosticInfos);

			if (outputArguments != null && outputArguments.Count > 0)
			{
				if (outputArguments[0].Value != null)
				{
					// The first output is a numeric status, converted to uint to build the
					// returned code.
					int nStatus = Convert.ToInt32(outputArguments[0].Value);
					code = new StatusCode((uint)nStatus);

					if (!StatusCode.IsGood((uint)nStatus))
					{
						// Any non-good status collapses to the generic Bad; the second output is
						// expected to hold a JSON DiagnosticInfo, which is only logged.
						code = StatusCode.Bad;

						//<<Port can't be opened>>
						string jsonInfo = outputArguments[1].Value.ToString();
						if (!string.IsNullOrEmpty(jsonInfo))
						{
							try
							{
								DiagnosticInfo diagnosticInfo = Serializer<DiagnosticInfo>.DeserializeObject(jsonInfo);
								if (diagnosticInfo != null)
								{
									log.Info("Port cannot be opened");
								}
							}
							catch (Exception ex) { 
								// A deserialization error is logged and swallowed, so a malformed
								// diagnostic never escapes StartPoll.
								log.Error(ex.Message);
							}
						}
					}
				}
			}

			return code;
		}

		//
		// Check whether the poll is in progress.
		public override bool IsInProgress()
		{
			log.Info("IsInProgress...begin");
			bool inprogress = false;

			Variant _InputArgument1 = new Variant(_PollId);
			VariantCollection inputArguments = new VariantCollection();
			inputArguments.Add(_InputArgument1);

			VariantCollection outputArguments;
			DiagnosticInfoCollection diagnosticInfos;

			CallMethod(_NetworkNodeId, _IsInProgressMethodNodeId, inputArguments, out outputArguments, out diagnosticInfos);

			if (outputArguments != null && outputArguments.Count > 0)
			{
				if (outputArguments[0].Value != null)
				{
					// The first output is read as the server's in-progress flag; false stays when
					// no answer arrives.
					inprogress = Convert.ToBoolean(outputArguments[0].Value);
				}
			}

			// When CallMethod hands back no diagnostics collection, the finder marks itself
			// stopped and not in progress in the base state, while the returned value still comes
			// from the output.
			if (diagnosticInfos == null)
			{
				base.IsStop = true;
				base._IsInProgress = false;
			}

			return inprogress;
		}

		//
		// Get the poll result from the server.
		public StatusCode PollResult(out DeviceIdentifierList pollResults)
		{
			StatusCode code = StatusCode.Bad;
			string json = string.Empty;
			// Starts as an empty list, so callers receive a list even when the server gives no
			// answer.
			pollResults = new DeviceIdentifierList();

			Variant _InputArgument1 = new Variant(_PollId);
			VariantCollection inputArguments = new VariantCollection();
			inputArguments.Add(_InputArgument1);

			VariantCollection outputArguments;
			DiagnosticInfoCollection diagnosticInfos;

			CallMethod(_NetworkNodeId, _PollResultMethodNodeId, inputArguments, out outputArguments, out diagnosticInfos);

			if (outputArguments != null && outputArguments.Count > 0)
			{
				if (outputArguments[0].Value != null)
				{
					int nResult = Convert.ToInt32(outputArguments[0].Value);
				}

				if (outputArguments[1].Value != null)
				{
					json = (string)outputArguments[1].Value;
					// The second output carries the found devices as JSON, deserialized into the
					// list handed back.
					pollResults = Serializer<DeviceIdentifierList>.DeserializeObject(json);
				}
			}

			return code;
		}

		//
		// Get the poll error list from the server.
		public ProLink.Core.DiagnosticInfoCollection ErrorInformation()
		{
			StatusCode code = StatusCode.Bad;
			string json = string.Empty;

			Variant _InputArgument1 = new Variant(_PollId);
			VariantCollection inputArguments = new VariantCollection();
			inputArguments.Add(_InputArgument1);

			VariantCollection outputArguments;
			DiagnosticInfoCollection diagnosticInfos;

			// The first output holds the poll's error list as JSON.
			CallMethod(_NetworkNodeId, _GetPollErrorListMethodNodeId, inputArguments, out outputArguments, out diagnosticInfos);

			if (outputArguments != null && outputArguments.Count > 0)
			{
				if (outputArguments[0].Value != null)
				{
					json = (string)outputArguments[0].Value;
				}
			}

			ProLink.Core.DiagnosticInfoCollection errors = new ProLink.Core.DiagnosticInfoCollection();
			// An empty collection is returned when the server sent no JSON.
			if (!string.IsNullOrEmpty(json))
			{
				errors = Serializer<ProLink.Core.DiagnosticInfoCollection>.DeserializeObject(json);
			}

			return errors;
		}

		//
		// Get Poll Time
		public int GetTimeRemaining()
		{
			StatusCode code = StatusCode.Bad;
			int time = 0;

			Variant _InputArgument1 = new Variant(_PollId);
			VariantCollection inputArguments = new VariantCollection();
			inputArguments.Add(_InputArgument1);

			VariantCollection outputArguments;
			DiagnosticInfoCollection diagnosticInfos;

			CallMethod(_NetworkNodeId, _GetPollEstimatedTimeMethodNodeId, inputArguments, out outputArguments, out diagnosticInfos);

			if (outputArguments != null && outputArguments.Count > 0)
			{
				if (outputArguments[0].Value != null)
				{
					// The estimate is passed through as the server gives it; 0 means no answer was
					// received.
					time = Convert.ToInt32(outputArguments[0].Value);
				}
			}

			return time;
		}

		//
		// Clear the error list in the server.
		private void ClearError()
		{
			string json = string.Empty;

			Variant _InputArgument1 = new Variant(_PollId);
			VariantCollection inputArguments = new VariantCollection();
			inputArguments.Add(_InputArgument1);

			VariantCollection outputArguments;
			DiagnosticInfoCollection diagnosticInfos;

			// Asks the server to empty the error list for this poll id.
			CallMethod(_NetworkNodeId, _ClearPollErrorListMethodNodeId, inputArguments, out outputArguments, out diagnosticInfos);

			if (outputArguments != null && outputArguments.Count > 0)
			{
				if (outputArguments[0].Value != null)
				{
					json = (string)outputArguments[0].Value;
				}
			}

			ProLink.Core.DiagnosticInfoCollection errors = new ProLink.Core.DiagnosticInfoCollection();
			if (!string.IsNullOrEmpty(json))
			{
				errors = Serializer<ProLink.Core.DiagnosticInfoCollection>.DeserializeObject(json);
			}
		}

		//
		// Get the poll status of the server.
		public StatusCode PollStatus(out string pollStatus, out string pollError)
		{
			pollStatus = string.Empty;
			pollError = string.Empty;
			StatusCode code = new StatusCode(StatusCodes.Bad);

			Variant _InputArgument1 = new Variant(_PollId);
			VariantCollection inputArguments = new VariantCollection();
			inputArguments.Add(_InputArgument1);

			VariantCollection outputArguments;
			DiagnosticInfoCollection diagnosticInfos;

			// The first output is the status text and the second the error text; both stay empty
			// without an answer.
			CallMethod(_NetworkNodeId, _PollStatusMethodNodeId, inputArguments, out outputArguments, out diagnosticInfos);

			if (outputArguments != null && outputArguments.Count > 0)
			{
				if (outputArguments[0].Value != null)
				{
					pollStatus = (string)outputArguments[0].Value;
				}

				if (outputArguments[1].Value != null)
				{
					pollError = (string)outputArguments[1].Value;
				}
			}

			return code;
		}

		//
		// Stop the current poll to Server.
		public void StopPoll()
		{
			StatusCode code = StatusCode.Bad;
			log.Info("StopPoll...begin");

			Variant _InputArgument1 = new Variant(_PollId);
			VariantCollection inputArguments = new VariantCollection();
			inputArguments.Add(_InputArgument1);

			VariantCollection outputArguments;
			DiagnosticInfoCollection diagnosticInfos;

			// No output is inspected and nothing is returned, so a failed stop goes unnoticed
			// here.
			CallMethod(_NetworkNodeId, _StopPollMethodNodeId, inputArguments, out outputArguments, out diagnosticInfos);


		}

		public override DeviceIdentifierList GetDeviceList()
		{
			log.Info("UpdatePollResult...begin");
			DeviceIdentifierList pollResults;
			// Whatever PollResult yields, an empty list when the server gave no answer, replaces
			// the base device list.
			PollResult(out pollResults);
			_DeviceList = pollResults;
			return _DeviceList;
		}

		//
		// Initialize Poll subsystem and create default parameters into server.
		public void Initialize(NamedProperties connectionProperties)
		{
			// The base runs first so ConnectionProperties holds the passed values before ToString
			// turns them into the single input argument.
			base.Initialize(connectionProperties);

			StatusCode code = StatusCode.Good;
			log.Info("Polling for devices...begin");

			Variant _InputArgument1 = new Variant(ConnectionProperties.ToString());
			VariantCollection inputArguments = new VariantCollection();
			inputArguments.Add(_InputArgument1);

			VariantCollection outputArguments;
			DiagnosticInfoCollection diagnosticInfos;

			CallMethod(_NetworkNodeId, _InitializePollMethodNodeId, inputArguments, out outputArguments, out diagnosticInfos);

			if (outputArguments != null && outputArguments.Count > 0)
			{
				if (outputArguments[0].Value != null)
				{
					// The server's Uuid becomes the poll id sent by every later call; without an
					// answer the previous id is kept.
					_PollId = (Uuid)outputArguments[0].Value;
				}
			}
		}

		//
		// Start polling for devices.
		public void Find()
		{
			// The flag is raised before the remote start, and StartPoll's status is discarded, so
			// callers learn of a failed start only through later queries.
			base._IsInProgress = true;
			StartPoll();

			return;
		}

		/// <summary>
		/// Stop discovery process
		/// </summary>
		public override void Stop()
		{
			// The base stop runs first, then the server is told to stop, and only then is the
			// in-progress flag cleared.
			base.Stop();
			StopPoll();
			base._IsInProgress = false;
		}

		#region IDeviceFinder Interface Implementation

		/// <summary>
		/// Both explicit interface members hand back base state unchanged.
		/// </summary>
		ProLink.Core.DiagnosticInfoCollection IDeviceFinder.GetErrors()
		{
			return base.GetErrors();
		}

		NamedProperties IDeviceFinder.ConnectionProperties
		{
			get { return base.ConnectionProperties; }
		}

		#endregion

		/// <summary>
		/// One logger shared by all instances of the class.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(typeof(OpcUaDataSource));
	}
}
