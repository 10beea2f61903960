namespace ProLink.DeviceUI
{
    /// <summary>
    /// Code tables of the installation check screens.
    /// </summary>
    public static class EnumGUI
    {
        /// <summary>
        /// Values of the item RunningState at the end of an installation check. The codes are not in the code base:
        /// each holds a number no device reports until the table joins, so those branches are not taken. The callers
        /// cast them to ushort, so they are 10400 and up instead of 104000.
        /// </summary>
        public enum EnumRunningState
        {
            SUCCESS = 10400,
            RUNNING_ERROR = 10401,
            FAILEDINSTALLATIONPERMINENT = 10402,
            FAILEDUNSTABLEZERO = 10403
        }
    }
}
