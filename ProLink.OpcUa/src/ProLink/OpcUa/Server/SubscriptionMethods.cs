using Opc.Ua;
using ProLink.OpcUa.Server;
using Opc.Ua.Server;

namespace ProLink.OpcUa.Server
{
    /// <summary>
    /// A delegate to receive notifications when the method NetworkType_GetPollResult is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult PollResultMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid pollID,
        ref int statusCode,
        ref string pollOutput,
        ref string diagnosticInfo);

    /// <summary>
    /// A delegate to receive notifications when the method PollStatusMethod is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult PollStatusMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid pollID,
        ref string resultValue,
        ref string errorInformation);

    /// <summary>
    /// A delegate to receive notifications when the method StartPoll is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult StartPollMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid pollId,
        ref int statusCode,
        ref string diagnosticInfo);

    /// <summary>
    /// A delegate to receive notifications when the method NetworkType_StopConnection is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult StopDeviceConnectionMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid connectionID);

    /// <summary>
    /// A delegate to receive notifications when the method StopPoll is called on an instance of the NetworkType ObjectType.
    /// </summary>
    public delegate ServiceResult StopPollMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        Uuid pollID,
        ref string resultValue);

}
