namespace ProLink.DeviceUI
{
    /// <summary>
    /// Device type codes of the net oil computer models the oil density screen gives its fuller button layout. They are
    /// not in the code base: each holds a number no device reports, so their branch is not taken until the table joins.
    /// </summary>
    public static class DeviceCode
    {
        public const int Messenger = 102051;
        public const int LiquidMessenger = 102052;
    }
}
