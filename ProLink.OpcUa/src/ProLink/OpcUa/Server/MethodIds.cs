namespace ProLink.OpcUa.Server
{
    /// <summary>
    /// A class that declares constants for all Methods in the model.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class MethodIds
    {
        public static readonly Opc.Ua.ExpandedNodeId ConnectDeviceMethodType = new Opc.Ua.ExpandedNodeId(2, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId InitializeConnectMethodType = new Opc.Ua.ExpandedNodeId(4, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId StopDeviceConnectionMethodType = new Opc.Ua.ExpandedNodeId(7, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId GetConnectedDeviceIdMethodType = new Opc.Ua.ExpandedNodeId(9, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId GetConnectedDeviceIdentifierMethodType = new Opc.Ua.ExpandedNodeId(12, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId IsInProgressMethodType = new Opc.Ua.ExpandedNodeId(15, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId IsConnectedMethodType = new Opc.Ua.ExpandedNodeId(18, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId GetErrorListMethodType = new Opc.Ua.ExpandedNodeId(21, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId ClearErrorListMethodType = new Opc.Ua.ExpandedNodeId(24, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId GetEstimatedTimeMethodType = new Opc.Ua.ExpandedNodeId(26, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId GetConnectionPropertiesMethodType = new Opc.Ua.ExpandedNodeId(29, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId InitializePollMethodType = new Opc.Ua.ExpandedNodeId(32, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId GetCurrentPollDeviceMethodType = new Opc.Ua.ExpandedNodeId(35, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId GetDeviceCommunicationStatusMethodType = new Opc.Ua.ExpandedNodeId(38, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId StartPollMethodType = new Opc.Ua.ExpandedNodeId(41, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId StopPollMethodType = new Opc.Ua.ExpandedNodeId(44, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId PollStatusMethodType = new Opc.Ua.ExpandedNodeId(47, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId IsPollInProgressMethodType = new Opc.Ua.ExpandedNodeId(50, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId GetPollEstimatedTimeMethodType = new Opc.Ua.ExpandedNodeId(53, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId GetPollErrorListMethodType = new Opc.Ua.ExpandedNodeId(56, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId PollResultMethodType = new Opc.Ua.ExpandedNodeId(59, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId ClearPollErrorListMethodType = new Opc.Ua.ExpandedNodeId(62, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId DisconnectMethodType = new Opc.Ua.ExpandedNodeId(65, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId GetPortStatusMethodType = new Opc.Ua.ExpandedNodeId(68, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_InitializeConnect = new Opc.Ua.ExpandedNodeId(71, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_ConnectDevice = new Opc.Ua.ExpandedNodeId(74, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_StopConnection = new Opc.Ua.ExpandedNodeId(77, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetConnectedDeviceId = new Opc.Ua.ExpandedNodeId(79, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetConnectedDeviceIdentifier = new Opc.Ua.ExpandedNodeId(82, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_IsConnectionInProgress = new Opc.Ua.ExpandedNodeId(85, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_IsDeviceConnected = new Opc.Ua.ExpandedNodeId(88, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetErrorList = new Opc.Ua.ExpandedNodeId(91, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_ClearErrorList = new Opc.Ua.ExpandedNodeId(94, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetEstimatedConnectionTime = new Opc.Ua.ExpandedNodeId(96, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetConnectionProperties = new Opc.Ua.ExpandedNodeId(99, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_Disconnect = new Opc.Ua.ExpandedNodeId(102, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_PollDevice = new Opc.Ua.ExpandedNodeId(105, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_InitializePoll = new Opc.Ua.ExpandedNodeId(108, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetCurrentPollDevice = new Opc.Ua.ExpandedNodeId(111, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_StopPoll = new Opc.Ua.ExpandedNodeId(114, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetPollStatus = new Opc.Ua.ExpandedNodeId(117, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_IsPollInProgress = new Opc.Ua.ExpandedNodeId(120, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetPollEstimatedTime = new Opc.Ua.ExpandedNodeId(123, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetPollErrorList = new Opc.Ua.ExpandedNodeId(126, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetPollResult = new Opc.Ua.ExpandedNodeId(129, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_ClearPollErrorList = new Opc.Ua.ExpandedNodeId(132, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetDeviceCommunicationStatus = new Opc.Ua.ExpandedNodeId(209, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_GetSerialPortsStatus = new Opc.Ua.ExpandedNodeId(135, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_InitializeConnect = new Opc.Ua.ExpandedNodeId(141, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_ConnectDevice = new Opc.Ua.ExpandedNodeId(144, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_StopConnection = new Opc.Ua.ExpandedNodeId(147, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetConnectedDeviceId = new Opc.Ua.ExpandedNodeId(149, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetConnectedDeviceIdentifier = new Opc.Ua.ExpandedNodeId(152, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_IsConnectionInProgress = new Opc.Ua.ExpandedNodeId(155, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_IsDeviceConnected = new Opc.Ua.ExpandedNodeId(158, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetErrorList = new Opc.Ua.ExpandedNodeId(161, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_ClearErrorList = new Opc.Ua.ExpandedNodeId(164, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetEstimatedConnectionTime = new Opc.Ua.ExpandedNodeId(166, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetConnectionProperties = new Opc.Ua.ExpandedNodeId(169, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_Disconnect = new Opc.Ua.ExpandedNodeId(172, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_PollDevice = new Opc.Ua.ExpandedNodeId(175, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_InitializePoll = new Opc.Ua.ExpandedNodeId(178, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetCurrentPollDevice = new Opc.Ua.ExpandedNodeId(181, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_StopPoll = new Opc.Ua.ExpandedNodeId(184, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetPollStatus = new Opc.Ua.ExpandedNodeId(187, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_IsPollInProgress = new Opc.Ua.ExpandedNodeId(190, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetPollEstimatedTime = new Opc.Ua.ExpandedNodeId(193, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetPollErrorList = new Opc.Ua.ExpandedNodeId(196, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetPollResult = new Opc.Ua.ExpandedNodeId(199, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_ClearPollErrorList = new Opc.Ua.ExpandedNodeId(202, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetDeviceCommunicationStatus = new Opc.Ua.ExpandedNodeId(212, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_GetSerialPortsStatus = new Opc.Ua.ExpandedNodeId(205, "http://tempuri.org/UA/NDDA/");
    }
}
