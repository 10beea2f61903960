namespace ProLink.DeviceUI
{
    /// <summary>
    /// to hold if axis position (left/center/right) shifting is in progress or not.
    /// </summary>
    public enum SlidingProcess
    {
        /// <summary>
        /// Default state, before any shifting begins.
        /// </summary>
        NotStarted,

        Started,

        IsInProgress,

        Completed
    }
}
