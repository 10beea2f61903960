namespace ProLink.Core
{
    /// <summary>
    /// Login state reported by the connector; the numbers are explicit.
    /// </summary>
    public enum LoginStatusList
    {
        Waiting = 0,
        LockedOut = 1,
        InvalidCredientials = 2,
        Authenticated = 3,
        NoSessionAvail = 4
    }
}
