/*
 * I/O priorities on five steps from Critical (1) to Low (5), with smaller numbers more urgent,
 * followed by aliases that share those five values.
 */
namespace ProLink.Core
{
    public enum IOPriority
    {
        Critical = 1,
        High = 2,
        Medium = 3,
        Normal = 4,
        Low = 5,
        /// <summary>
        /// Named urgencies that fall on the steps above.
        /// </summary>
        AboveNormal = Medium,
        /// <summary>
        /// Each alias equals its step, so IOPriority.Background == IOPriority.Low is true, and
        /// ToString on the value 5 may print any of its names.
        /// </summary>
        BelowNormal = Low,
        InUserCommand = High,
        RealTime = Critical,
        UserOperationVeryHigh = Critical,
        UserInteractive = High,
        NormalMin = Normal,
        Background = Low,
        Buffered = Low,
        Highest = Critical,
        RealTimeData = Critical,
        UserInitiated = High,
        Host = High,
        BlockingMedium = Medium,
        Utility = Normal,
        EventF = Normal,
        BackgroundHigh = Normal,
        NORMAL = Normal,
        Default = Normal,
        LongRunning = Low,
        DataAcqLongRunningTask = Low,
    }
}
