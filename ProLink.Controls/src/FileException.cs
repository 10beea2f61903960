namespace ProLink.Controls
{
    /// <summary>
    /// File error codes. Apart from ERR_NoError, they start at 12.
    /// </summary>
    public enum FileException                           
    {
        ERR_NoError = 0,
        ERR_FileOpenError = 12,
        ERR_FilenameTooLong = 13,
        ERR_FileWriteError = 14,
        ERR_FileCloseError = 15,
        ERR_EOF = 16,
        ERR_ReadError = 17,
        ERR_DeleteError = 18,
        ERR_PathNotFound = 19,
        ERR_FileError = 20,
        ERR_BlindUIProcessingCmd = 21,
        ERR_NoFreeSpaceOnSD = 22,
        ERR_InvalidDataByteNum = 23,
        ERR_ResendRequest = 24,
        /// <summary>
        /// The code a device gives while a directory read is still running: its value is not in the code
        /// base (the Modbus handlers' copies stop at 24), so it holds one no device reports.
        /// </summary>
        ERR_OperationInProgress = -1
    }
}
