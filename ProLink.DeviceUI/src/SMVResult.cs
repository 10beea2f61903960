namespace ProLink.DeviceUI
{
    /// <summary>
    /// Specifies the meter verification test result enumerations.
    /// </summary>
    public enum SMVResult
    {
        /// <summary>
        /// Pass test result of meter verification.
        /// </summary>
        Pass,

        /// <summary>
        /// Fail test result of meter verification.
        /// </summary>
        Fail,

        /// <summary>
        /// Abort test result of meter verification.
        /// </summary>
        Abort,
    }
}
