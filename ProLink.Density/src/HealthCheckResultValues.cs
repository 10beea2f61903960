namespace ProLink.Density
{
    /// <summary>
    /// Values of the device item DEN_HealthCheckResult, the known density verification's result:
    /// 0 passed, 2 failed, 3 not run and 4 running, as KnowDensityVerificationStep4Operation and
    /// KnowDensityVerificationAbortOperation read them; an aborted check is the one value left, 1.
    /// </summary>
    public enum HealthCheckResultValues
    {
        Passed = 0,
        Aborted = 1,
        Failed = 2,
        NotRun = 3,
        Running = 4
    }
}
