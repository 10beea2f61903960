using Opc.Ua;
using ProLink.OpcUa.Server;
using Opc.Ua.Server;

namespace ProLink.OpcUa.Server
{
    /// <summary>
    /// A delegate to receive notifications when the method GetErrorListMethod is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult GetErrorListMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid connectionId,
        ref string errorString);

    /// <summary>
    /// A delegate to receive notifications when the method GetEstimatedTimeMethod is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult GetEstimatedTimeMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid connectionId,
        ref int estimatedTime);

    /// <summary>
    /// A delegate to receive notifications when the method GetPollErrorList is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult GetPollErrorListMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid pollID,
        ref string errorString);

    /// <summary>
    /// A delegate to receive notifications when the method GetPollEstimatedTime is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult GetPollEstimatedTimeMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid pollID,
        ref int estimatedTime);

    /// <summary>
    /// A delegate to receive notifications when the method GetPortStatusMethod is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult GetPortStatusMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        ref string portStatus);

    /// <summary>
    /// A delegate to receive notifications when the method InitializeConnectMethod is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult InitializeConnectMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        string connectionParameters,
        ref Uuid connectionId);


    /// <summary>
    /// A delegate to receive notifications when the method InitializePollMethod is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult InitializePollMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        string connectionParameters,
        ref Uuid pollId);

    /// <summary>
    /// A delegate to receive notifications when the method IsConnectedMethod is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult IsConnectedMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid connectionId,
        ref bool connectionStatus);

    /// <summary>
    /// A delegate to receive notifications when the method IsInProgressMethod is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult IsInProgressMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid connectionId,
        ref bool progressStatus);

    /// <summary>
    /// A delegate to receive notifications when the method IsPollInProgress is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult IsPollInProgressMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid pollID,
        ref bool resultValue);

}
