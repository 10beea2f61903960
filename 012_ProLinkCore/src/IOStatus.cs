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

    }
}
