using Opc.Ua;

namespace ProLink.OpcUa.Server
{
	///<summary>
	/// The standard browse names for the objects, variables and methods.
	///</summary>
	public static class BrowseNames
	{
		/// <summary>
		/// The browse name for the Devices component.
		/// </summary>
		public const string Devices = "Devices";

		/// <summary>
		/// The browse name for the Network component.
		/// </summary>
		public const string Network = "Network";

		/// <summary>
		/// The browse name for the DeviceConnect component.
		/// </summary>
		public const string NetworkType = "DeviceConnect";



        /// <summary>
        /// The browse name for the Disconnect component.
        /// </summary>
        public const string Disconnect = "Disconnect";


            /// <summary>
		/// The browse name for the ClearErrorListMethodType component.
		/// </summary>
		public const string ClearErrorListMethodType = "ClearErrorListMethodType";
		/// <summary>
		/// The browse name for the ClearErrorList component.
		/// </summary>
		public const string ClearErrorList = "ClearErrorList";

        
            /// <summary>
            /// The browse name for the ClearPollErrorListMethodType component.
            /// </summary>
            public const string ClearPollErrorListMethodType = "ClearPollErrorListMethodType";
            /// <summary>
            /// The browse name for the ClearPollErrorList component.
            /// </summary>
            public const string ClearPollErrorList = "ClearPollErrorList";

            /// <summary>
            /// The browse name for the ConnectDeviceMethodType component.
            /// </summary>
            public const string ConnectDeviceMethodType = "ConnectDeviceMethodType";
            /// <summary>
            /// The browse name for the ConnectDevice component.
            /// </summary>
            public const string ConnectDevice = "ConnectDevice";

                 
                /// <summary>
                /// The browse name for the DisconnectMethodType component.
                /// </summary>
                public const string DisconnectMethodType = "DisconnectMethodType";

       
                 /// <summary>
		/// The browse name for the GetConnectedDeviceIdentifierMethodType component.
		/// </summary>
		public const string GetConnectedDeviceIdentifierMethodType = "GetConnectedDeviceIdentifierMethodType";
		/// <summary>
		/// The browse name for the GetConnectedDeviceIdentifier component.
		/// </summary>
		public const string GetConnectedDeviceIdentifier = "GetConnectedDeviceIdentifier";

            
            /// <summary>
            /// The browse name for the GetConnectedDeviceIdMethodType component.
            /// </summary>
            public const string GetConnectedDeviceIdMethodType = "GetConnectedDeviceIdMethodType";
            /// <summary>
            /// The browse name for the GetConnectedDeviceId component.
            /// </summary>
            public const string GetConnectedDeviceId = "GetConnectedDeviceId";
                      

            /// <summary>
            /// The browse name for the GetConnectionPropertiesMethodType component.
            /// </summary>
            public const string GetConnectionPropertiesMethodType = "GetConnectionPropertiesMethodType";
            /// <summary>
            /// The browse name for the GetConnectionProperties component.
            /// </summary>
            public const string GetConnectionProperties = "GetConnectionProperties";

             /// <summary>
		/// The browse name for the GetDeviceCommunicationStatusMethodType component.
		/// </summary>
		public const string GetDeviceCommunicationStatusMethodType = "GetDeviceCommunicationStatusMethodType";
		/// <summary>
		/// The browse name for the GetDeviceCommunicationStatus component.
		/// </summary>
		public const string GetDeviceCommunicationStatus = "GetDeviceCommunicationStatus";            

                /// <summary>
		/// The browse name for the GetErrorListMethodType component.
		/// </summary>
		public const string GetErrorListMethodType = "GetErrorListMethodType";
		/// <summary>
		/// The browse name for the GetErrorList component.
		/// </summary>
		public const string GetErrorList = "GetErrorList";
            

            /// <summary>
            /// The browse name for the GetEstimatedTimeMethodType component.
            /// </summary>
            public const string GetEstimatedTimeMethodType = "GetEstimatedTimeMethodType";
            /// <summary>
            /// The browse name for the GetEstimatedConnectionTime component.
            /// </summary>
            public const string GetEstimatedConnectionTime = "GetEstimatedConnectionTime";

            
            /// <summary>
		/// The browse name for the GetPollErrorListMethodType component.
		/// </summary>
		public const string GetPollErrorListMethodType = "GetPollErrorListMethodType";
		/// <summary>
		/// The browse name for the GetPollErrorList component.
		/// </summary>
		public const string GetPollErrorList = "GetPollErrorList";


              /// <summary>
              /// The browse name for the GetCurrentPollDeviceMethodType component.
              /// </summary>
              public const string GetCurrentPollDeviceMethodType = "GetCurrentPollDeviceMethodType";
              /// <summary>
              /// The browse name for the GetCurrentPollDevice component.
              /// </summary>
              public const string GetCurrentPollDevice = "GetCurrentPollDevice";



              /// <summary>
              /// The browse name for the GetPollEstimatedTimeMethodType component.
              /// </summary>
              public const string GetPollEstimatedTimeMethodType = "GetPollEstimatedTimeMethodType";
              /// <summary>
              /// The browse name for the GetPollEstimatedTime component.
              /// </summary>
              public const string GetPollEstimatedTime = "GetPollEstimatedTime";


            /// <summary>
		/// The browse name for the PollResultMethodType component.
		/// </summary>
		public const string PollResultMethodType = "PollResultMethodType";
		/// <summary>
		/// The browse name for the GetPollResult component.
		/// </summary>
		public const string GetPollResult = "GetPollResult";

            
            /// <summary>
            /// The browse name for the PollStatusMethodType component.
            /// </summary>
            public const string PollStatusMethodType = "PollStatusMethodType";
            /// <summary>
            /// The browse name for the GetPollStatus component.
            /// </summary>
            public const string GetPollStatus = "GetPollStatus";


            /// <summary>
		/// The browse name for the GetPortStatusMethodType component.
		/// </summary>
		public const string GetPortStatusMethodType = "GetPortStatusMethodType";
		/// <summary>
		/// The browse name for the GetSerialPortsStatus component.
		/// </summary>
		public const string GetSerialPortsStatus = "GetSerialPortsStatus";
        /// <summary>
		/// The browse name for the System folder type.
		/// </summary>
		public const string SystemFolderType = "System";

            
            /// <summary>
            /// The browse name for the InitializeConnectMethodType component.
            /// </summary>
            public const string InitializeConnectMethodType = "InitializeConnectMethodType";
            /// <summary>
            /// The browse name for the InitializeConnect component.
            /// </summary>
            public const string InitializeConnect = "InitializeConnect";

                
                /// <summary>
		/// The browse name for the InitializePollMethodType component.
		/// </summary>
		public const string InitializePollMethodType = "InitializePollMethodType";
		/// <summary>
		/// The browse name for the InitializePoll component.
		/// </summary>
		public const string InitializePoll = "InitializePoll";

                
                     /// <summary>
            /// The browse name for the IsConnectedMethodType component.
            /// </summary>
            public const string IsConnectedMethodType = "IsConnectedMethodType";

                /// <summary>
		/// The browse name for the IsConnectionInProgress component.
		/// </summary>
		public const string IsConnectionInProgress = "IsConnectionInProgress";


              /// <summary>
		/// The browse name for the IsDeviceConnected component.
		/// </summary>
		public const string IsDeviceConnected = "IsDeviceConnected";

                /// <summary>
            /// The browse name for the IsInProgressMethodType component.
            /// </summary>
            public const string IsInProgressMethodType = "IsInProgressMethodType";

                /// <summary>
            /// The browse name for the IsPollInProgressMethodType component.
            /// </summary>
            public const string IsPollInProgressMethodType = "IsPollInProgressMethodType";

            /// <summary>
            /// The browse name for the IsPollInProgress component.
            /// </summary>
            public const string IsPollInProgress = "IsPollInProgress";
		/// <summary>
		/// The browse name for the OpcUaServerDeviceType component.
		/// </summary>
		public const string OpcUaServerDeviceType = "OpcUaServerDeviceType";


		/// <summary>
		/// The browse name for the PollDevice component.
		/// </summary>
		public const string PollDevice = "PollDevice";

		/// <summary>
		/// The browse name for the StartPollMethodType component.
		/// </summary>
		public const string StartPollMethodType = "StartPollMethodType";

                /// <summary>
		/// The browse name for the StopConnection component.
		/// </summary>
		public const string StopConnection = "StopConnection";
               
                 /// <summary>
		/// The browse name for the StopDeviceConnectionMethodType component.
		/// </summary>
		public const string StopDeviceConnectionMethodType = "StopDeviceConnectionMethodType";
		/// <summary>
		/// The browse name for the StopPoll component.
		/// </summary>
		public const string StopPoll = "StopPoll";

		/// <summary>
		/// The browse name for the StopPollMethodType component.
		/// </summary>
		public const string StopPollMethodType = "StopPollMethodType";

      
					

        }

	#region ClearErrorListMethodStateMethodCallHandler Delegate
	/// <summary>
	/// Used to handle ClearErrorList method calls.
	/// </summary>
	public delegate ServiceResult ClearErrorListMethodStateMethodCallHandler(
		ISystemContext context,
		MethodState method,
		NodeId objectId,
		Uuid connectionId);
	#endregion

    #region ClearPollErrorListMethodStateMethodCallHandler Delegate
    /// <summary>
    /// Used to handle ClearPollErrorList method calls.
    /// </summary>
    public delegate ServiceResult ClearPollErrorListMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid pollId,
        ref string errorString);
    #endregion

    #region ConnectDeviceMethodStateMethodCallHandler Delegate
    /// <summary>
    /// Used to handle ConnectDevice method calls.
    /// </summary>
    public delegate ServiceResult ConnectDeviceMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid connectionId);
    #endregion

    #region DisconnectMethodStateMethodCallHandler Delegate
    /// <summary>
    /// Used to handle Disconnect method calls.
    /// </summary>
    public delegate ServiceResult DisconnectMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        string deviceID,
        ref string resultValue);
    #endregion
 
    #region GetConnectedDeviceIdentifierMethodStateMethodCallHandler Delegate
    /// <summary>
    /// Used to handle GetConnectedDeviceIdentifier method calls.
    /// </summary>
    public delegate ServiceResult GetConnectedDeviceIdentifierMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid connectionId,
        ref string deviceIdentifier);
    #endregion

    #region GetConnectedDeviceIdMethodStateMethodCallHandler Delegate
    /// <summary>
    /// Used to handle GetConnectedDeviceId method calls.
    /// </summary>
    public delegate ServiceResult GetConnectedDeviceIdMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid connectionId,
        ref string deviceId);
    #endregion

    #region GetConnectionPropertiesMethodStateMethodCallHandler Delegate
    /// <summary>
    /// Used to handle GetConnectionProperties method calls.
    /// </summary>
    public delegate ServiceResult GetConnectionPropertiesMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid connectionId,
        ref string connectionProperties);
    #endregion

    #region GetCurrentPollDeviceMethodStateMethodCallHandler Delegate
    /// <summary>
    /// Used to handle GetCurrentPollDevice method calls.
    /// </summary>
    public delegate ServiceResult GetCurrentPollDeviceMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid pollId,
        ref string deviceInfo);
    #endregion
    #region GetDeviceCommunicationStatusMethodStateMethodCallHandler Delegate
    /// <summary>
    /// Used to handle GetDeviceCommunicationStatus method calls.
    /// </summary>
    public delegate ServiceResult GetDeviceCommunicationStatusMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        string deviceID,
        ref int status);
    #endregion

}
