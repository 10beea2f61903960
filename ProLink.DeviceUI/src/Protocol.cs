namespace ProLink.DeviceUI
{
    /// <summary>
    /// Flow meter types the well computer's continuous archive picks its item list by. Their codes are not in the code
    /// base: each holds a number no device reports, so their branches are not taken until the device type table joins.
    /// </summary>
    public static class Protocol
    {
        public enum FMDeviceType
        {
            Coriolis = 102041,
            CoriolisMVD = 102042,
            CoriolisPROFINET = 102043
        }
    }
}
