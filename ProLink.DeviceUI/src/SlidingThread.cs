namespace ProLink.DeviceUI
{
    /// <summary>
    /// to hold if axis position (left/center/right) thread for shifting axis is started/completed.
    /// </summary>	
    public enum SlidingThread
    {
        /// <summary>
        /// Default state, before the thread is started.
        /// </summary>
        NotStarted,

        Started,

        IsInProgress,

        Completed
    }
}
