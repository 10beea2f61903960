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
        NoSessionAvail = 4,
        // The login states a Modbus device reports (codes 0 to 4 of LogInStatus).
        Blank = 5,
        Invalid_Password = 6,
        Timer_Expired = 7,
        Logon_OK = 8,
        Logon_Retries_Exceeded = 9
    }
}
