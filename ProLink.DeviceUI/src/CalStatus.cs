namespace ProLink.DeviceUI
{
    /// <summary>
    /// Specifies the ProLinkIII ZeroCalibrationScreen enumerations.
    /// </summary>
    public enum CalStatus
    {
       /// <summary>
       /// Indicate zero calibration is ready to run
       /// </summary>
        ReadytoRun,

        /// <summary>
        /// Indicate zero calibration is starting
        /// </summary>
        Starting,

        /// <summary>
        /// Indicate zero calibration is in progress
        /// </summary>
        InProgress,

        /// <summary>
        /// Indicate zero calibration is successful
        /// </summary>
        Success,

        /// <summary>
        /// Indicate zero calibration is failed
        /// </summary>
        Failure,

        /// <summary>
        /// Indicate zero calibration is not started
        /// </summary>
        NotStarted,

        /// <summary>
        /// The known density verification's names for the states above.
        /// </summary>
        Started = Starting,
        Passed = Success,
        Failed = Failure,
        NotRun = NotStarted
        }
}
