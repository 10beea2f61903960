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
