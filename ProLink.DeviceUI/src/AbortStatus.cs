namespace ProLink.DeviceUI
{
    /// <summary>
    /// Specifies the abort status enumerations.
    /// </summary>
    public enum AbortStatus
    {
        /// <summary>
        /// Indiate abort status is true
        /// </summary>
        TRUE,

        /// <summary>
        /// Indicates abort status is false
        /// </summary>
        FALSE,

        /// <summary>
        /// Indiate abort status error.
        /// </summary>
        ERROR,

        /// <summary>
        /// Indicates the run ended with a failed verification, which MVFRPPageViewModel handles as aborted.
        /// </summary>
        SUCCESS,
    }
}
