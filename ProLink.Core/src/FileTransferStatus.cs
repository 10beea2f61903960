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
        ProtocolError = 20,
        // States of the screens' file transfers (FileTransferOperation and the screens that follow it).
        None = 21,
        Initialization = 22,
        Completed = 23,
        Failure = 24,
        Cancelled = 25,
        FileOpenError = 26,
        ReadWriteFailure = 27,
        ReadCompleted = 28,
        FileNotFound = 29,
        FileTransferCancelled = 30,
        MaxTimeOutExceeded = 31,
        Warning = 32,
        RecentlyComplete = 33,
        FileTransfercompleted = 34,
        FileTransferfailed = 35,
        ScanFaileaDuetoEmptyFolder = 36,
        FileScanComplete = 37,
        FileTransferFailedDuetoSDCard = 38,
        FileTransferCompleted = 39,
        FileTransferFailTooOpenFile = 40,
        FileTransferFailtoWriteorReadCompletely = 41,
        FileTransferWriteFailToPC = 42,
        FileTransferReadFailFromMeter = 43,
        // The names ProLink.DeviceUI's transfer screens read for the states FileTransferOperation sets and reads: a
        // finished transfer, one still running, one not yet started, and a file the device could not open (read).
        Sucessful = Completed,
        Continue = InProgress,
        Pending = None,
        FILE_COULD_NOT_READ = FileOpenError,
        // The states ProLink.DA.Modbus's MultipleFileReadFromDeviceHandler sets, under the names the transfer screen
        // (FileTransferOperation) reads: started, device lost, local file not opened, read failed, cancelled, finished.
        Initiated = InProgress,
        DeviceCommunicationLost = CommunicationError,
        FailedToWriteDataToLocalFile = FileOpenError,
        ReadOperationFailed = ReadWriteFailure,
        OperationCanceled = Cancelled,
        OperationCompleted = Completed
    }
}
