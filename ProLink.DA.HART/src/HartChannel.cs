using ProLink.Core;

namespace ProLink.DA.HART
{
    /// <summary>
    /// What the commands that send their own queries use for the channel: the priority
    /// HartCommand.ExecuteCommand sends at.
    /// </summary>
    public static class HartChannel
    {
        public const IOPriority DefaultPriority = IOPriority.Medium;
    }

    /// <summary>
    /// The status codes the commands report (OPC UA's values).
    /// </summary>
    internal static class StatusCodes
    {
        public const uint Bad = 0x80000000;
        public const uint BadNotConnected = 0x808A0000;
    }
}
