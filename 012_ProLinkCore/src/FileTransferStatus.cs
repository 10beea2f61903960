namespace ProLink.Core
{
    /// <summary>
    /// Outcome of a file transfer. The numbers are explicit, so new values go at the end rather
    /// than in between.
    /// </summary>
    public enum FileTransferStatus
    {
        NotStarted = 0,
        InProgress = 1,
        CompletedSuccessfully = 2,
        CompletedWithError = 3,
        ReadFailure = 4,
        WriteFailure = 5,
        CommunicationError = 6,
        CanceledByUser = 7,
        UnbaleToOpenLocalFile = 8,
        UnbaleToReadLocalFile = 9,
        UnbaleToWriteLocalFile = 10,
        SDCardDirectoryNotExists = 11,
        MaxPathLengthExceeded = 12,
        /// <summary>
        /// The highest value; keep it last when more are added.
        /// </summary>
        UnknownError = 13,
        // States the Modbus file transfer handler reports.
        Ready = 14,
        Working = 15,
        TransferCompletedSuccessfuly = 16,
        TransferStopped = 17,
        DeviceDisconnected = 18,
        FileAccessError = 19,
        ProtocolError = 20
    }
}
