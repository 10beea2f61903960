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
        // The operations' names for the states above: a rejected or failed write, an exception on the
        // line or a refused write shows as Error, a changed value not yet written as Edit.
        Bad = Error,
        Failure = Error,
        IOException = Error,
        No_Write = Error,
        Dirty = Edit,
        // A check's outcome as the density status icons show it: passed as Good, failed as Error.
        Pass = Good,
        Fail = Error,
        // States the operations set of their own, numbered clear of the states the input controls add.
        NotBad = 12,
        Normal = 13,
        Current = 14,
        Changed = 15,
        NotConnected = 16,
        // The Pelvato mediators' names: a failed link as Error, a device gone as NotConnected, a value past
        // its limits as OutBound; NotRead marks an item left unread after a rejected protocol switch.
        BadDeviceFailedCommunications = Error,
        Disconnected = NotConnected,
        LimitExceeded = OutBound,
        NotRead = 17,
        // The transmitter option screens' names: a feature marked for writing awaits its result (Waiting); a radio button
        // cleared after a good read shows ReadOk, as the button itself does.
        Test = Waiting,
        InGoodSession = ReadOk,
    }
}
