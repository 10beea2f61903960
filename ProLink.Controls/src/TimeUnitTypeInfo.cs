namespace ProLink.Controls
{
    /// <summary>
    /// Same members as GALRAVIO.Device.TimeUnitTypeInfo, but a distinct type.
    /// </summary>
    public enum TimeUnitTypeInfo
    {
        MILLISECONDS,
        SECONDS,
        MINUTES,
        HOURS
    };
}
