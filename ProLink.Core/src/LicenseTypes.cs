namespace ProLink.Core
{
    /// <summary>
    /// None is 0 and is the default of an unset value.
    /// </summary>
    public enum LicenseTypes
    {
        /// <summary>
        /// Log in without valid license
        /// </summary>
        None,
        /// <summary>
        /// Log in with valid Time license
        /// </summary>
        Time,
        /// <summary>
        /// Log in with valid Run license
        /// </summary>
        Runs,
        /// <summary>
        /// Licensed without a licence file (the Basic edition)
        /// </summary>
        IsLicensed
    }
}
