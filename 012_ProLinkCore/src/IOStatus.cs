namespace ProLink.Core
{
    /// <summary>
    /// No explicit values; Error is 0, so a default IOStatus reads as Error.
    /// </summary>
    public enum IOStatus 
    {
        Error,
        Warning,
        Good,
        Edit,
        // Further states the input controls show (ProLink.Controls' StatusControl), appended so the
        // values above keep their numbers.
        NEEDS_WRITE,
        ReadOk,
        Valid,
        Waiting,
        OutBound,
        Success,
        Unknown,
        WriteHot,
    }
}
