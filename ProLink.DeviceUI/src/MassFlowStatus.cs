namespace ProLink.DeviceUI
{
    /// <summary>
    /// Enumeration for Value
    /// </summary>
    public enum MassFlowStatus
    {
        /// <summary>
        /// MassFlow Status is Zero
        /// </summary>
        Zero,
        /// <summary>
        /// MassFlow Status is Non-Zero
        /// </summary>
        NonZero
    }
}
