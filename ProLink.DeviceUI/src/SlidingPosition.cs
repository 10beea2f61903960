namespace ProLink.DeviceUI
{
    /// <summary>
    /// to hold  the mass flow -> position of entry (left/center/right)
    /// </summary>
    public enum SlidingPosition
    {
        /// <summary>
        /// Default state, before any position is assigned.
        /// </summary>
        Initial,

        Start,

        Middle,

        End
    }
}
