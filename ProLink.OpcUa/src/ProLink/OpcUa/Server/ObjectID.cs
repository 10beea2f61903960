using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Opc.Ua;

namespace ProLink.OpcUa.Server
{
    #region ObjectType Identifiers

    /// <summary>
    /// A class that declares constants for all ObjectTypes in the model.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static partial class ObjectTypes
    {
        /// <summary>
        /// The identifier for the OpcUaServerDeviceType ObjectType.
        /// </summary>
        public const uint OpcUaServerDeviceType = 1;

        /// <summary>
        /// The identifier for the NetworkType ObjectType.
        /// </summary>
        public const uint NetworkType = 70;
    }
    #endregion

    #region Object Identifiers

    /// <summary>
    /// A class that declares constants for all Objects in the model.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static partial class Objects
    {
        /// <summary>
        /// The identifier for the Devices Object defined in the model design.
        /// </summary>
        public const uint NetworkType_Devices = 138;

        /// <summary>
        /// The identifier for the SystemFolderType Object defined in the model design.
        /// </summary>
        public const uint SystemFolderType = 139;

        /// <summary>
        /// The identifier for the Network Object defined in the model design.
        /// </summary>
        public const uint SystemFolderType_Network = 140;

        /// <summary>
        /// The identifier for the Devices Object defined in the model design.
        /// </summary>
        public const uint SystemFolderType_Network_Devices = 208;
    }
    #endregion

    #region Method Identifiers

    /// <summary>
    /// A class that declares constants for all Methods in the model.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static partial class Methods
    {
        /// <summary>
        /// The identifier for the ConnectDevice Method.
        /// </summary>
        public const uint ConnectDeviceMethodType = 2;

        /// <summary>
        /// The identifier for the InitializeConnect Method.
        /// </summary>
        public const uint InitializeConnectMethodType = 4;

        /// <summary>
        /// The identifier for the StopDeviceConnection Method.
        /// </summary>
        public const uint StopDeviceConnectionMethodType = 7;

        /// <summary>
        /// The identifier for the GetConnectedDeviceId Method.
        /// </summary>
        public const uint GetConnectedDeviceIdMethodType = 9;

        /// <summary>
        /// The identifier for the ConnectedDeviceIdentifier Method.
        /// </summary>
        public const uint GetConnectedDeviceIdentifierMethodType = 12;

        /// <summary>
        /// The identifier for the IsInProgress Method.
        /// </summary>
        public const uint IsInProgressMethodType = 15;

        /// <summary>
        /// The identifier for the IsConnectedMethod Method.
        /// </summary>
        public const uint IsConnectedMethodType = 18;

        /// <summary>
        /// The identifier for the GetErrorListMethod Method.
        /// </summary>
        public const uint GetErrorListMethodType = 21;

        /// <summary>
        /// The identifier for the ClearErrorList Method.
        /// </summary>
        public const uint ClearErrorListMethodType = 24;

        /// <summary>
        /// The identifier for the GetEstimatedTimeMethod Method.
        /// </summary>
        public const uint GetEstimatedTimeMethodType = 26;

        /// <summary>
        /// The identifier for the GetConnectionProperties Method.
        /// </summary>
        public const uint GetConnectionPropertiesMethodType = 29;

        /// <summary>
        /// The identifier for the InitializePoll Method.
        /// </summary>
        public const uint InitializePollMethodType = 32;

        /// <summary>
        /// The identifier for the GetCurrentPollDevice Method.
        /// </summary>
        public const uint GetCurrentPollDeviceMethodType = 35;

        /// <summary>
        /// The identifier for the GetDeviceCommunicationStatus Method.
        /// </summary>
        public const uint GetDeviceCommunicationStatusMethodType = 38;

        /// <summary>
        /// The identifier for the StartPoll Method.
        /// </summary>
        public const uint StartPollMethodType = 41;

        /// <summary>
        /// The identifier for the StopPoll Method.
        /// </summary>
        public const uint StopPollMethodType = 44;

        /// <summary>
        /// The identifier for the PollStatus Method.
        /// </summary>
        public const uint PollStatusMethodType = 47;

        /// <summary>
        /// The identifier for the IsPollInProgress Method.
        /// </summary>
        public const uint IsPollInProgressMethodType = 50;

        /// <summary>
        /// The identifier for the GetPollEstimatedTime Method.
        /// </summary>
        public const uint GetPollEstimatedTimeMethodType = 53;

        /// <summary>
        /// The identifier for the GetPollErrorList Method.
        /// </summary>
        public const uint GetPollErrorListMethodType = 56;

        /// <summary>
        /// The identifier for the PollResult Method.
        /// </summary>
        public const uint PollResultMethodType = 59;

        /// <summary>
        /// The identifier for the ClearPollErrorList Method.
        /// </summary>
        public const uint ClearPollErrorListMethodType = 62;

        /// <summary>
        /// The identifier for the Disconnect Method.
        /// </summary>
        public const uint DisconnectMethodType = 65;

        /// <summary>
        /// The identifier for the GetPortStatus Method.
        /// </summary>
        public const uint GetPortStatusMethodType = 68;

        /// <summary>
        /// The identifier for the InitializeConnect Method.
        /// </summary>
        public const uint NetworkType_InitializeConnect = 71;

        /// <summary>
        /// The identifier for the ConnectDevice Method.
        /// </summary>
        public const uint NetworkType_ConnectDevice = 74;

        /// <summary>
        /// The identifier for the StopConnection Method.
        /// </summary>
        public const uint NetworkType_StopConnection = 77;

        /// <summary>
        /// The identifier for the GetConnectedDeviceId Method.
        /// </summary>
        public const uint NetworkType_GetConnectedDeviceId = 79;

        /// <summary>
        /// The identifier for the GetConnectedDeviceIdentifier Method.
        /// </summary>
        public const uint NetworkType_GetConnectedDeviceIdentifier = 82;

        /// <summary>
        /// The identifier for the IsConnectionInProgress Method.
        /// </summary>
        public const uint NetworkType_IsConnectionInProgress = 85;

        /// <summary>
        /// The identifier for the IsDeviceConnected Method.
        /// </summary>
        public const uint NetworkType_IsDeviceConnected = 88;

        /// <summary>
        /// The identifier for the GetErrorList Method.
        /// </summary>
        public const uint NetworkType_GetErrorList = 91;

        /// <summary>
        /// The identifier for the ClearErrorList Method.
        /// </summary>
        public const uint NetworkType_ClearErrorList = 94;

        /// <summary>
        /// The identifier for the GetEstimatedConnectionTime Method.
        /// </summary>
        public const uint NetworkType_GetEstimatedConnectionTime = 96;

        /// <summary>
        /// The identifier for the GetConnectionProperties Method.
        /// </summary>
        public const uint NetworkType_GetConnectionProperties = 99;

        /// <summary>
        /// The identifier for the Disconnect Method.
        /// </summary>
        public const uint NetworkType_Disconnect = 102;

        /// <summary>
        /// The identifier for the PollDevice Method.
        /// </summary>
        public const uint NetworkType_PollDevice = 105;

        /// <summary>
        /// The identifier for the InitializePoll Method.
        /// </summary>
        public const uint NetworkType_InitializePoll = 108;

        /// <summary>
        /// The identifier for the GetCurrentPollDevice Method.
        /// </summary>
        public const uint NetworkType_GetCurrentPollDevice = 111;

        /// <summary>
        /// The identifier for the StopPoll Method.
        /// </summary>
        public const uint NetworkType_StopPoll = 114;

        /// <summary>
        /// The identifier for the GetPollStatus Method.
        /// </summary>
        public const uint NetworkType_GetPollStatus = 117;

        /// <summary>
        /// The identifier for the IsPollInProgress Method.
        /// </summary>
        public const uint NetworkType_IsPollInProgress = 120;

        /// <summary>
        /// The identifier for the GetPollEstimatedTime Method.
        /// </summary>
        public const uint NetworkType_GetPollEstimatedTime = 123;

        /// <summary>
        /// The identifier for the GetPollErrorList Method.
        /// </summary>
        public const uint NetworkType_GetPollErrorList = 126;

        /// <summary>
        /// The identifier for the GetPollResult Method.
        /// </summary>
        public const uint NetworkType_GetPollResult = 129;

        /// <summary>
        /// The identifier for the ClearPollErrorList Method.
        /// </summary>
        public const uint NetworkType_ClearPollErrorList = 132;

        /// <summary>
        /// The identifier for the GetDeviceCommunicationStatus Method.
        /// </summary>
        public const uint NetworkType_GetDeviceCommunicationStatus = 209;

        /// <summary>
        /// The identifier for the GetPortStatus Method.
        /// </summary>
        public const uint NetworkType_GetSerialPortsStatus = 135;

        /// <summary>
        /// The identifier for the InitializeConnect Method.
        /// </summary>
        public const uint SystemFolderType_Network_InitializeConnect = 141;

        /// <summary>
        /// The identifier for the ConnectDevice Method.
        /// </summary>
        public const uint SystemFolderType_Network_ConnectDevice = 144;

        /// <summary>
        /// The identifier for the StopConnection Method.
        /// </summary>
        public const uint SystemFolderType_Network_StopConnection = 147;

        /// <summary>
        /// The identifier for the GetConnectedDeviceId Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetConnectedDeviceId = 149;

        /// <summary>
        /// The identifier for the GetConnectedDeviceIdentifier Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetConnectedDeviceIdentifier = 152;

        /// <summary>
        /// The identifier for the IsConnectionInProgress Method.
        /// </summary>
        public const uint SystemFolderType_Network_IsConnectionInProgress = 155;

        /// <summary>
        /// The identifier for the IsDeviceConnected Method.
        /// </summary>
        public const uint SystemFolderType_Network_IsDeviceConnected = 158;

        /// <summary>
        /// The identifier for the GetErrorList Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetErrorList = 161;

        /// <summary>
        /// The identifier for the ClearErrorList Method.
        /// </summary>
        public const uint SystemFolderType_Network_ClearErrorList = 164;

        /// <summary>
        /// The identifier for the GetEstimatedConnectionTime Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetEstimatedConnectionTime = 166;

        /// <summary>
        /// The identifier for the GetConnectionProperties Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetConnectionProperties = 169;

        /// <summary>
        /// The identifier for the Disconnect Method.
        /// </summary>
        public const uint SystemFolderType_Network_Disconnect = 172;

        /// <summary>
        /// The identifier for the PollDevice Method.
        /// </summary>
        public const uint SystemFolderType_Network_PollDevice = 175;

        /// <summary>
        /// The identifier for the InitializePoll Method.
        /// </summary>
        public const uint SystemFolderType_Network_InitializePoll = 178;

        /// <summary>
        /// The identifier for the GetCurrentPollDevice Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetCurrentPollDevice = 181;

        /// <summary>
        /// The identifier for the StopPoll Method.
        /// </summary>
        public const uint SystemFolderType_Network_StopPoll = 184;

        /// <summary>
        /// The identifier for the GetPollStatus Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollStatus = 187;

        /// <summary>
        /// The identifier for the IsPollInProgress Method.
        /// </summary>
        public const uint SystemFolderType_Network_IsPollInProgress = 190;

        /// <summary>
        /// The identifier for the GetPollEstimatedTime Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollEstimatedTime = 193;

        /// <summary>
        /// The identifier for the GetPollErrorList Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollErrorList = 196;

        /// <summary>
        /// The identifier for the GetPollResult Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollResult = 199;

        /// <summary>
        /// The identifier for the ClearPollErrorList Method.
        /// </summary>
        public const uint SystemFolderType_Network_ClearPollErrorList = 202;

        /// <summary>
        /// The identifier for the GetDeviceCommunicationStatus Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetDeviceCommunicationStatus = 212;

        /// <summary>
        /// The identifier for the GetPortStatus Method.
        /// </summary>
        public const uint SystemFolderType_Network_GetSerialPortsStatus = 205;
    }
    #endregion

    #region Variable Identifiers

    /// <summary>
    /// A class that declares constants for all Variables in the model.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static partial class Variables
    {
        /// <summary>
        /// The identifier for the ConnectDevice_InputArguments Variable.
        /// </summary>
        public const uint ConnectDeviceMethodType_InputArguments = 3;

        /// <summary>
        /// The identifier for the InitializeConnect_InputArguments Variable.
        /// </summary>
        public const uint InitializeConnectMethodType_InputArguments = 5;

        /// <summary>
        /// The identifier for the InitializeConnect_OutputArguments Variable.
        /// </summary>
        public const uint InitializeConnectMethodType_OutputArguments = 6;

        /// <summary>
        /// The identifier for the StopDeviceConnection_InputArguments Variable.
        /// </summary>
        public const uint StopDeviceConnectionMethodType_InputArguments = 8;

        /// <summary>
        /// The identifier for the GetConnectedDeviceId_InputArguments Variable.
        /// </summary>
        public const uint GetConnectedDeviceIdMethodType_InputArguments = 10;

        /// <summary>
        /// The identifier for the GetConnectedDeviceId_OutputArguments Variable.
        /// </summary>
        public const uint GetConnectedDeviceIdMethodType_OutputArguments = 11;

        /// <summary>
        /// The identifier for the ConnectedDeviceIdentifier_InputArguments Variable.
        /// </summary>
        public const uint GetConnectedDeviceIdentifierMethodType_InputArguments = 13;

        /// <summary>
        /// The identifier for the ConnectedDeviceIdentifier_OutputArguments Variable.
        /// </summary>
        public const uint GetConnectedDeviceIdentifierMethodType_OutputArguments = 14;

        /// <summary>
        /// The identifier for the IsInProgress_InputArguments Variable.
        /// </summary>
        public const uint IsInProgressMethodType_InputArguments = 16;

        /// <summary>
        /// The identifier for the IsInProgress_OutputArguments Variable.
        /// </summary>
        public const uint IsInProgressMethodType_OutputArguments = 17;

        /// <summary>
        /// The identifier for the IsConnectedMethod_InputArguments Variable.
        /// </summary>
        public const uint IsConnectedMethodType_InputArguments = 19;

        /// <summary>
        /// The identifier for the IsConnectedMethod_OutputArguments Variable.
        /// </summary>
        public const uint IsConnectedMethodType_OutputArguments = 20;

        /// <summary>
        /// The identifier for the GetErrorListMethod_InputArguments Variable.
        /// </summary>
        public const uint GetErrorListMethodType_InputArguments = 22;

        /// <summary>
        /// The identifier for the GetErrorListMethod_OutputArguments Variable.
        /// </summary>
        public const uint GetErrorListMethodType_OutputArguments = 23;

        /// <summary>
        /// The identifier for the ClearErrorList_InputArguments Variable.
        /// </summary>
        public const uint ClearErrorListMethodType_InputArguments = 25;

        /// <summary>
        /// The identifier for the GetEstimatedTimeMethod_InputArguments Variable.
        /// </summary>
        public const uint GetEstimatedTimeMethodType_InputArguments = 27;

        /// <summary>
        /// The identifier for the GetEstimatedTimeMethod_OutputArguments Variable.
        /// </summary>
        public const uint GetEstimatedTimeMethodType_OutputArguments = 28;

        /// <summary>
        /// The identifier for the GetConnectionProperties_InputArguments Variable.
        /// </summary>
        public const uint GetConnectionPropertiesMethodType_InputArguments = 30;

        /// <summary>
        /// The identifier for the GetConnectionProperties_OutputArguments Variable.
        /// </summary>
        public const uint GetConnectionPropertiesMethodType_OutputArguments = 31;

        /// <summary>
        /// The identifier for the InitializePoll_InputArguments Variable.
        /// </summary>
        public const uint InitializePollMethodType_InputArguments = 33;

        /// <summary>
        /// The identifier for the InitializePoll_OutputArguments Variable.
        /// </summary>
        public const uint InitializePollMethodType_OutputArguments = 34;

        /// <summary>
        /// The identifier for the GetCurrentPollDevice_InputArguments Variable.
        /// </summary>
        public const uint GetCurrentPollDeviceMethodType_InputArguments = 36;

        /// <summary>
        /// The identifier for the GetCurrentPollDevice_OutputArguments Variable.
        /// </summary>
        public const uint GetCurrentPollDeviceMethodType_OutputArguments = 37;

        /// <summary>
        /// The identifier for the GetDeviceCommunicationStatus_InputArguments Variable.
        /// </summary>
        public const uint GetDeviceCommunicationStatusMethodType_InputArguments = 39;

        /// <summary>
        /// The identifier for the GetDeviceCommunicationStatus_OutputArguments Variable.
        /// </summary>
        public const uint GetDeviceCommunicationStatusMethodType_OutputArguments = 40;

        /// <summary>
        /// The identifier for the StartPoll_InputArguments Variable.
        /// </summary>
        public const uint StartPollMethodType_InputArguments = 42;

        /// <summary>
        /// The identifier for the StartPoll_OutputArguments Variable.
        /// </summary>
        public const uint StartPollMethodType_OutputArguments = 43;

        /// <summary>
        /// The identifier for the StopPoll_InputArguments Variable.
        /// </summary>
        public const uint StopPollMethodType_InputArguments = 45;

        /// <summary>
        /// The identifier for the StopPoll_OutputArguments Variable.
        /// </summary>
        public const uint StopPollMethodType_OutputArguments = 46;

        /// <summary>
        /// The identifier for the PollStatus_InputArguments Variable.
        /// </summary>
        public const uint PollStatusMethodType_InputArguments = 48;

        /// <summary>
        /// The identifier for the PollStatus_OutputArguments Variable.
        /// </summary>
        public const uint PollStatusMethodType_OutputArguments = 49;

        /// <summary>
        /// The identifier for the IsPollInProgress_InputArguments Variable.
        /// </summary>
        public const uint IsPollInProgressMethodType_InputArguments = 51;

        /// <summary>
        /// The identifier for the IsPollInProgress_OutputArguments Variable.
        /// </summary>
        public const uint IsPollInProgressMethodType_OutputArguments = 52;

        /// <summary>
        /// The identifier for the GetPollEstimatedTime_InputArguments Variable.
        /// </summary>
        public const uint GetPollEstimatedTimeMethodType_InputArguments = 54;

        /// <summary>
        /// The identifier for the GetPollEstimatedTime_OutputArguments Variable.
        /// </summary>
        public const uint GetPollEstimatedTimeMethodType_OutputArguments = 55;

        /// <summary>
        /// The identifier for the GetPollErrorList_InputArguments Variable.
        /// </summary>
        public const uint GetPollErrorListMethodType_InputArguments = 57;

        /// <summary>
        /// The identifier for the GetPollErrorList_OutputArguments Variable.
        /// </summary>
        public const uint GetPollErrorListMethodType_OutputArguments = 58;

        /// <summary>
        /// The identifier for the PollResult_InputArguments Variable.
        /// </summary>
        public const uint PollResultMethodType_InputArguments = 60;

        /// <summary>
        /// The identifier for the PollResult_OutputArguments Variable.
        /// </summary>
        public const uint PollResultMethodType_OutputArguments = 61;

        /// <summary>
        /// The identifier for the ClearPollErrorList_InputArguments Variable.
        /// </summary>
        public const uint ClearPollErrorListMethodType_InputArguments = 63;

        /// <summary>
        /// The identifier for the ClearPollErrorList_OutputArguments Variable.
        /// </summary>
        public const uint ClearPollErrorListMethodType_OutputArguments = 64;

        /// <summary>
        /// The identifier for the Disconnect_InputArguments Variable.
        /// </summary>
        public const uint DisconnectMethodType_InputArguments = 66;

        /// <summary>
        /// The identifier for the Disconnect_OutputArguments Variable.
        /// </summary>
        public const uint DisconnectMethodType_OutputArguments = 67;

        /// <summary>
        /// The identifier for the GetPortStatus_OutputArguments Variable.
        /// </summary>
        public const uint GetPortStatusMethodType_OutputArguments = 69;

        /// <summary>
        /// The identifier for the InitializeConnect_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_InitializeConnect_InputArguments = 72;

        /// <summary>
        /// The identifier for the InitializeConnect_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_InitializeConnect_OutputArguments = 73;

        /// <summary>
        /// The identifier for the ConnectDevice_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_ConnectDevice_InputArguments = 75;

        /// <summary>
        /// The identifier for the ConnectDevice_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_ConnectDevice_OutputArguments = 76;

        /// <summary>
        /// The identifier for the StopConnection_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_StopConnection_InputArguments = 78;

        /// <summary>
        /// The identifier for the GetConnectedDeviceId_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetConnectedDeviceId_InputArguments = 80;

        /// <summary>
        /// The identifier for the GetConnectedDeviceId_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetConnectedDeviceId_OutputArguments = 81;

        /// <summary>
        /// The identifier for the GetConnectedDeviceIdentifier_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetConnectedDeviceIdentifier_InputArguments = 83;

        /// <summary>
        /// The identifier for the GetConnectedDeviceIdentifier_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetConnectedDeviceIdentifier_OutputArguments = 84;

        /// <summary>
        /// The identifier for the IsConnectionInProgress_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_IsConnectionInProgress_InputArguments = 86;

        /// <summary>
        /// The identifier for the IsConnectionInProgress_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_IsConnectionInProgress_OutputArguments = 87;

        /// <summary>
        /// The identifier for the IsDeviceConnected_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_IsDeviceConnected_InputArguments = 89;

        /// <summary>
        /// The identifier for the IsDeviceConnected_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_IsDeviceConnected_OutputArguments = 90;

        /// <summary>
        /// The identifier for the GetErrorList_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetErrorList_InputArguments = 92;

        /// <summary>
        /// The identifier for the GetErrorList_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetErrorList_OutputArguments = 93;

        /// <summary>
        /// The identifier for the ClearErrorList_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_ClearErrorList_InputArguments = 95;

        /// <summary>
        /// The identifier for the GetEstimatedConnectionTime_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetEstimatedConnectionTime_InputArguments = 97;

        /// <summary>
        /// The identifier for the GetEstimatedConnectionTime_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetEstimatedConnectionTime_OutputArguments = 98;

        /// <summary>
        /// The identifier for the GetConnectionProperties_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetConnectionProperties_InputArguments = 100;

        /// <summary>
        /// The identifier for the GetConnectionProperties_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetConnectionProperties_OutputArguments = 101;

        /// <summary>
        /// The identifier for the Disconnect_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_Disconnect_InputArguments = 103;

        /// <summary>
        /// The identifier for the Disconnect_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_Disconnect_OutputArguments = 104;

        /// <summary>
        /// The identifier for the PollDevice_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_PollDevice_InputArguments = 106;

        /// <summary>
        /// The identifier for the PollDevice_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_PollDevice_OutputArguments = 107;

        /// <summary>
        /// The identifier for the InitializePoll_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_InitializePoll_InputArguments = 109;

        /// <summary>
        /// The identifier for the InitializePoll_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_InitializePoll_OutputArguments = 110;

        /// <summary>
        /// The identifier for the GetCurrentPollDevice_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetCurrentPollDevice_InputArguments = 112;

        /// <summary>
        /// The identifier for the GetCurrentPollDevice_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetCurrentPollDevice_OutputArguments = 113;

        /// <summary>
        /// The identifier for the StopPoll_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_StopPoll_InputArguments = 115;

        /// <summary>
        /// The identifier for the StopPoll_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_StopPoll_OutputArguments = 116;

        /// <summary>
        /// The identifier for the GetPollStatus_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetPollStatus_InputArguments = 118;

        /// <summary>
        /// The identifier for the GetPollStatus_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetPollStatus_OutputArguments = 119;

        /// <summary>
        /// The identifier for the IsPollInProgress_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_IsPollInProgress_InputArguments = 121;

        /// <summary>
        /// The identifier for the IsPollInProgress_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_IsPollInProgress_OutputArguments = 122;

        /// <summary>
        /// The identifier for the GetPollEstimatedTime_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetPollEstimatedTime_InputArguments = 124;

        /// <summary>
        /// The identifier for the GetPollEstimatedTime_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetPollEstimatedTime_OutputArguments = 125;

        /// <summary>
        /// The identifier for the GetPollErrorList_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetPollErrorList_InputArguments = 127;

        /// <summary>
        /// The identifier for the GetPollErrorList_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetPollErrorList_OutputArguments = 128;

        /// <summary>
        /// The identifier for the GetPollResult_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetPollResult_InputArguments = 130;

        /// <summary>
        /// The identifier for the GetPollResult_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetPollResult_OutputArguments = 131;

        /// <summary>
        /// The identifier for the ClearPollErrorList_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_ClearPollErrorList_InputArguments = 133;

        /// <summary>
        /// The identifier for the ClearPollErrorList_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_ClearPollErrorList_OutputArguments = 134;

        /// <summary>
        /// The identifier for the GetDeviceCommunicationStatus_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetDeviceCommunicationStatus_InputArguments = 210;

        /// <summary>
        /// The identifier for the GetDeviceCommunicationStatus_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetDeviceCommunicationStatus_OutputArguments = 211;

        /// <summary>
        /// The identifier for the GetPortStatus_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetSerialPortsStatus_OutputArguments = 136;

        /// <summary>
        /// The identifier for the GetPortStatus_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_GetSerialPortsStatus_InputArguments = 137;

        /// <summary>
        /// The identifier for the InitializeConnect_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_InitializeConnect_InputArguments = 142;

        /// <summary>
        /// The identifier for the InitializeConnect_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_InitializeConnect_OutputArguments = 143;

        /// <summary>
        /// The identifier for the ConnectDevice_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_ConnectDevice_InputArguments = 145;

        /// <summary>
        /// The identifier for the StopConnection_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_StopConnection_InputArguments = 148;

        /// <summary>
        /// The identifier for the GetConnectedDeviceId_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetConnectedDeviceId_InputArguments = 150;

        /// <summary>
        /// The identifier for the GetConnectedDeviceId_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetConnectedDeviceId_OutputArguments = 151;

        /// <summary>
        /// The identifier for the GetConnectedDeviceIdentifier_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetConnectedDeviceIdentifier_InputArguments = 153;

        /// <summary>
        /// The identifier for the GetConnectedDeviceIdentifier_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetConnectedDeviceIdentifier_OutputArguments = 154;

        /// <summary>
        /// The identifier for the IsConnectionInProgress_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_IsConnectionInProgress_InputArguments = 156;

        /// <summary>
        /// The identifier for the IsConnectionInProgress_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_IsConnectionInProgress_OutputArguments = 157;

        /// <summary>
        /// The identifier for the IsDeviceConnected_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_IsDeviceConnected_InputArguments = 159;

        /// <summary>
        /// The identifier for the IsDeviceConnected_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_IsDeviceConnected_OutputArguments = 160;

        /// <summary>
        /// The identifier for the GetErrorList_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetErrorList_InputArguments = 162;

        /// <summary>
        /// The identifier for the GetErrorList_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetErrorList_OutputArguments = 163;

        /// <summary>
        /// The identifier for the ClearErrorList_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_ClearErrorList_InputArguments = 165;

        /// <summary>
        /// The identifier for the GetEstimatedConnectionTime_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetEstimatedConnectionTime_InputArguments = 167;

        /// <summary>
        /// The identifier for the GetEstimatedConnectionTime_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetEstimatedConnectionTime_OutputArguments = 168;

        /// <summary>
        /// The identifier for the GetConnectionProperties_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetConnectionProperties_InputArguments = 170;

        /// <summary>
        /// The identifier for the GetConnectionProperties_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetConnectionProperties_OutputArguments = 171;

        /// <summary>
        /// The identifier for the Disconnect_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_Disconnect_InputArguments = 173;

        /// <summary>
        /// The identifier for the Disconnect_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_Disconnect_OutputArguments = 174;

        /// <summary>
        /// The identifier for the PollDevice_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_PollDevice_InputArguments = 176;

        /// <summary>
        /// The identifier for the PollDevice_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_PollDevice_OutputArguments = 177;

        /// <summary>
        /// The identifier for the InitializePoll_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_InitializePoll_InputArguments = 179;

        /// <summary>
        /// The identifier for the InitializePoll_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_InitializePoll_OutputArguments = 180;

        /// <summary>
        /// The identifier for the GetCurrentPollDevice_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetCurrentPollDevice_InputArguments = 182;

        /// <summary>
        /// The identifier for the GetCurrentPollDevice_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetCurrentPollDevice_OutputArguments = 183;

        /// <summary>
        /// The identifier for the StopPoll_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_StopPoll_InputArguments = 185;

        /// <summary>
        /// The identifier for the StopPoll_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_StopPoll_OutputArguments = 186;

        /// <summary>
        /// The identifier for the GetPollStatus_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollStatus_InputArguments = 188;

        /// <summary>
        /// The identifier for the GetPollStatus_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollStatus_OutputArguments = 189;

        /// <summary>
        /// The identifier for the IsPollInProgress_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_IsPollInProgress_InputArguments = 191;

        /// <summary>
        /// The identifier for the IsPollInProgress_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_IsPollInProgress_OutputArguments = 192;

        /// <summary>
        /// The identifier for the GetPollEstimatedTime_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollEstimatedTime_InputArguments = 194;

        /// <summary>
        /// The identifier for the GetPollEstimatedTime_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollEstimatedTime_OutputArguments = 195;

        /// <summary>
        /// The identifier for the GetPollErrorList_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollErrorList_InputArguments = 197;

        /// <summary>
        /// The identifier for the GetPollErrorList_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollErrorList_OutputArguments = 198;

        /// <summary>
        /// The identifier for the GetPollResult_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollResult_InputArguments = 200;

        /// <summary>
        /// The identifier for the GetPollResult_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetPollResult_OutputArguments = 201;

        /// <summary>
        /// The identifier for the ClearPollErrorList_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_ClearPollErrorList_InputArguments = 203;

        /// <summary>
        /// The identifier for the ClearPollErrorList_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_ClearPollErrorList_OutputArguments = 204;

        /// <summary>
        /// The identifier for the GetDeviceCommunicationStatus_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetDeviceCommunicationStatus_InputArguments = 213;

        /// <summary>
        /// The identifier for the GetDeviceCommunicationStatus_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetDeviceCommunicationStatus_OutputArguments = 214;

        /// <summary>
        /// The identifier for the GetPortStatus_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_GetSerialPortsStatus_OutputArguments = 206;
    }
    #endregion

}
