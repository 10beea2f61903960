namespace ProLink.Controls
{
    /// <summary>
    /// The measurement-confidence status of the alerts, the meter verification and the process effects,
    /// ordered so that the larger value is the worse one (the overall status is the largest); 2 is the
    /// failure the flow-range and multiphase views report.
    /// </summary>
    public enum ProcessEffects
    {
        GOOD = 0,
        Warning = 1,
        Failure = 2
    }
}
