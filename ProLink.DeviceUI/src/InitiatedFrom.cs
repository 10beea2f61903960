namespace ProLink.DeviceUI
{
    /// <summary>
    /// Specifies where an operation was initiated from.
    /// </summary>
    public enum InitiatedFrom
    {
        /// <summary>
        /// Indicates the operation was initiated from the application
        /// </summary>
        InitiatedFromApplication = 1,

        /// <summary>
        /// Indicates the operation was initiated from the device
        /// </summary>
        InitiatedFromDevice = 2,
    }
}
