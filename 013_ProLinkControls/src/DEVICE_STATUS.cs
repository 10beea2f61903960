namespace ProLink.Controls
{
    //=================================================================================
    //============================ Device status codes ================================
    //=================================================================================
    public enum DEVICE_STATUS
    {
        /// <summary>
        /// Status values from 0 to 7; use the named members, since several names differ only in
        /// case.
        /// </summary>
        GOOD = 0,
        FAULT = 1,
        MAINTENANCE = 2,
        ADVISORY = 3,
        Off_Specification = 4,
        CHECK_FUNCTION = 5,
        Error_Status = 6,
        NE107_Maintenance = 7
    };
}
