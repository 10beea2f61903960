namespace ProLink.Core
{
    /// <summary>
    /// The values a data source's communication status takes (SetCommunicationStatus): 0 while
    /// the device answers, 1 once it has stopped answering, as DeviceCommunicationStatus shows.
    /// </summary>
    public static class ConnectionStatus
    {
        public const int Connected = 0;
        public const int NotConnected = 1;
    }
}

namespace ProLink.Core
{
    /// <summary>
    /// The data source's communication status under the name the PII load screen reads: Down is NotConnected.
    /// </summary>
    public static class DtsCommunicationStatus
    {
        public const int Down = ConnectionStatus.NotConnected;
    }
}

namespace ProLink.Core.Client
{
    /// <summary>
    /// The data source's communication status under the names the zero check screen reads.
    /// </summary>
    public static class CommunicationStatusEnum
    {
        public const int Ok = ConnectionStatus.Connected;
        public const int Bad = ConnectionStatus.NotConnected;
    }
}
